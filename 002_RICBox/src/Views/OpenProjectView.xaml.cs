using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Opens a settings file (.rbs), with optional part number and hardware revision overrides.
/// </summary>
public partial class OpenProjectView : UserControl
{
    public OpenProjectView()
    {
        InitializeComponent();
    }
}
