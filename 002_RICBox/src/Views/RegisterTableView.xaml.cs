using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Interaction logic for RegisterTableView.xaml
/// </summary>
public partial class RegisterTableView : UserControl
{
    /// <summary>
    /// Code-behind for the register table view.
    /// </summary>
    public RegisterTableView()
    {
        InitializeComponent();
    }
}
