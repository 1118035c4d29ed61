// Stand-in for the commercial WPF diagram and bars libraries: maps their two XAML URIs to the
// stand-in namespaces, so DiagramView.xaml compiles unchanged.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/diagram", "DevExpress.Xpf.Diagram")]
