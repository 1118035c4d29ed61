// Stand-in for the control library's theme switch (App.xaml.cs sets "None"). The stand-in
// controls have no themes, so the name is only kept.
namespace DevExpress.Xpf.Core;

public static class ApplicationThemeHelper
{
    public static string? ApplicationThemeName { get; set; }
}
