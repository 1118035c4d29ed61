using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The Auto connection tab: the probed devices, one of which is connected.
/// </summary>
public partial class ConfigureConnectionAutoView : UserControl
{
    public ConfigureConnectionAutoView()
    {
        InitializeComponent();
    }
}
