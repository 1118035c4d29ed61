using System.Windows.Controls;

namespace RICBox.Views.Updater;

/// <summary>
/// Interaction logic for InstalledPageView.xaml
/// </summary>
public partial class InstalledPageView : UserControl
{
    /// <summary>
    /// Code-behind for the updater's installed packages page.
    /// </summary>
    public InstalledPageView()
    {
        InitializeComponent();
    }
}
