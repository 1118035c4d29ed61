using System.Windows.Controls;

namespace RICBox.Views.Updater;

/// <summary>
/// Interaction logic for UpdaterContainerView.xaml
/// </summary>
public partial class UpdaterContainerView : AdonisUI.Controls.AdonisWindow
{
    /// <summary>
    /// Code-behind for the updater's container window.
    /// </summary>
    public UpdaterContainerView()
    {
        InitializeComponent();
    }
}
