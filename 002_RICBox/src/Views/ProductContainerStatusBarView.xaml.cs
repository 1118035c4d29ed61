using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Connection, read/write all and status messages of the loaded product.
/// </summary>
public partial class ProductContainerStatusBarView : UserControl
{
    public ProductContainerStatusBarView()
    {
        InitializeComponent();
    }
}
