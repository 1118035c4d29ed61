using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// The power estimate tab: the plug-in's power estimate report.
/// </summary>
public partial class PowerEstimateView : UserControl
{
    public PowerEstimateView()
    {
        InitializeComponent();
    }
}
