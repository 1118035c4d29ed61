using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Picks a product family and product and loads its plug-in.
/// </summary>
public partial class ProductSelectionView : UserControl
{
    public ProductSelectionView()
    {
        InitializeComponent();
    }
}
