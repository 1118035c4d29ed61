using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Interaction logic for RootProgressOverlayView.xaml
/// </summary>
public partial class RootProgressOverlayView : UserControl
{
    /// <summary>
    /// Code-behind for the root progress overlay.
    /// </summary>
    public RootProgressOverlayView()
    {
        InitializeComponent();
    }
}
