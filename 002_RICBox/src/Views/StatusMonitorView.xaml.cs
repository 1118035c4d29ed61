using System.Windows;
using System.Windows.Controls;

namespace RICBox.Views;

/// <summary>
/// Interaction logic for StatusMonitorView.xaml
/// </summary>
public partial class StatusMonitorView
{
    /// <summary>
    /// Code-behind for the status monitor view.
    /// </summary>
    public StatusMonitorView()
    {
        InitializeComponent();
    }
}
