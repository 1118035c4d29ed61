/*
 * Once loaded, the window activates, briefly becomes topmost so it shows above other windows, then
 * takes focus.
 */
using JaldeVia.UI.WPF.Common.Helpers;
using System.Windows;

namespace RICBox.Views;

public partial class RootView
{
    public RootView()
    {
        Loaded += RootView_Loaded;

        InitializeComponent();
    }

    private void RootView_Loaded(object sender, RoutedEventArgs e)
    {
        this.Activate();
        this.Topmost = true;
        this.Topmost = false;
        this.Focus();
    }
}
