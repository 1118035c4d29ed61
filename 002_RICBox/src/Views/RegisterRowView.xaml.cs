using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Interaction logic for RegisterRowView.xaml
/// </summary>
public partial class RegisterRowView : UserControl
{
    /// <summary>
    /// Code-behind for one row of the register grid.
    /// </summary>
    public RegisterRowView()
    {
        InitializeComponent();
    }
}
