using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The custom tab: shows the plug-in's custom screen.
/// </summary>
public partial class CustomScreenView : UserControl
{
    public CustomScreenView()
    {
        InitializeComponent();
    }
}
