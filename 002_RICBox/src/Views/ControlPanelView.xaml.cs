using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The overview tab: driver version, overview items, product references and violations.
/// </summary>
public partial class ControlPanelView : UserControl
{
    public ControlPanelView()
    {
        InitializeComponent();
    }
}
