using System.Windows.Controls;

namespace RICBox.Views.Updater;

/// <summary>
/// Interaction logic for SearchPageView.xaml
/// </summary>
public partial class SearchPageView : UserControl
{
    /// <summary>
    /// Code-behind for the updater's search page.
    /// </summary>
    public SearchPageView()
    {
        InitializeComponent();
    }
}
