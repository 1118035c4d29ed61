/*
 * Code-behind for an updater package view that opens hyperlinks passed as command parameters.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace RICBox.Views.Updater;

/// <summary>
/// Interaction logic for PackageView.xaml
/// </summary>
public partial class PackageView : UserControl
{
    public PackageView()
    {
        InitializeComponent();
    }

    private void OpenHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
        try
        {
            // The shell opens the parameter text, and any failure to start it is ignored.
            Process.Start(new ProcessStartInfo(e.Parameter.ToString()) { UseShellExecute = true });
        }
        catch { }
    }
}
