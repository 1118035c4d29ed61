using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The loaded product: menu, side bar, the active tab and the status bar.
/// </summary>
public partial class ProductContainerView : UserControl
{
    public ProductContainerView()
    {
        InitializeComponent();
    }
}
