using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Interaction logic for WizardView.xaml
/// </summary>
public partial class WizardView : UserControl
{
    /// <summary>
    /// Code-behind for the wizard view.
    /// </summary>
    public WizardView()
    {
        InitializeComponent();
    }
}
