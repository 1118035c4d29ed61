using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The fields tab: the search tab, one tab per composite and one per top-level group.
/// </summary>
public partial class ConfigurationView : UserControl
{
    public ConfigurationView()
    {
        InitializeComponent();
    }
}
