/*
 * Code-behind for the updater settings window, whose OK button only closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RICBox.Views.Updater;

/// <summary>
/// Interaction logic for UpdaterSettingsView.xaml
/// </summary>
public partial class UpdaterSettingsView : AdonisUI.Controls.AdonisWindow
{
    public UpdaterSettingsView()
    {
        InitializeComponent();
    }

    private void OK_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
