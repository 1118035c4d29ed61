/*
 * Sets WPF defaults for the whole app: no DevExpress theme, tooltips on disabled controls, and the
 * AdonisWindow style for every Window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using AdonisUI.Controls;
using DevExpress.Xpf.Core;

namespace RICBox;

#pragma warning disable S1118
[ExcludeFromCodeCoverage]
public partial class App : Application
#pragma warning restore S1118
{

    public App()
    {
        InitializeComponent();

        ApplicationThemeHelper.ApplicationThemeName = "None";

        ToolTipService.ShowOnDisabledProperty.OverrideMetadata(typeof(Control),
            new FrameworkPropertyMetadata(true));
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        // FindResource throws if the AdonisWindow key is missing from the resources that
        // InitializeComponent loaded in the constructor.
        FrameworkElement.StyleProperty.OverrideMetadata(typeof(Window), new FrameworkPropertyMetadata { DefaultValue = FindResource(typeof(AdonisWindow)) });

        base.OnStartup(e);
        ShutdownMode = ShutdownMode.OnMainWindowClose;
    }
}
