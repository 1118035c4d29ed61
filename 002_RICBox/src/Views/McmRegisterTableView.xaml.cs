using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The registers of one device: one tab per memory.
/// </summary>
public partial class McmRegisterTableView : UserControl
{
    public McmRegisterTableView()
    {
        InitializeComponent();
    }
}
