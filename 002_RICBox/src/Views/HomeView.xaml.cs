using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The start screen: new and open, recent files, tool plug-ins and the help menu.
/// </summary>
public partial class HomeView : UserControl
{
    public HomeView()
    {
        InitializeComponent();
    }
}
