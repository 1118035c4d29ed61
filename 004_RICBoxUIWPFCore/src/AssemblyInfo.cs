using System.Windows;

// The default style of DataFieldLiveCheckBox and the ResourceKeys templates are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
