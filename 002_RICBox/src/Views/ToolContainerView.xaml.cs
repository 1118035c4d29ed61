using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Interaction logic for ToolContainerView.xaml
/// </summary>
public partial class ToolContainerView : UserControl
{
    /// <summary>
    /// Code-behind for the tool container view.
    /// </summary>
    public ToolContainerView()
    {
        InitializeComponent();
    }
}
