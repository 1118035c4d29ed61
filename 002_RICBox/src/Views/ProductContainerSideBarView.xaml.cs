using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The product container's tab buttons and the wizard screen menu.
/// </summary>
public partial class ProductContainerSideBarView : UserControl
{
    public ProductContainerSideBarView()
    {
        InitializeComponent();
    }
}
