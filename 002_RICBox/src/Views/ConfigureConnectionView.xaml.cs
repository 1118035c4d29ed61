using AdonisUI.Controls;

namespace RICBox.Views;

/// <summary>
/// The connection dialog: the Auto and Manual tabs, or the plug-in's own connection screen.
/// </summary>
public partial class ConfigureConnectionView : AdonisWindow
{
    public ConfigureConnectionView()
    {
        InitializeComponent();
    }
}
