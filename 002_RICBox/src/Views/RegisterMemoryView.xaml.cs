/*
 * Code-behind for the register memory view. It offers a go-to-offset box, which asks the view
 * model to select the cell at a typed offset and scrolls the table to that cell's row, and a
 * context-menu command that copies a text block's text to the clipboard.
 */
using JaldeVia.UI.WPF.Common.Helpers;
using RICBox.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace RICBox.Views;

/// <summary>
/// Interaction logic for RegisterMemoryView.xaml
/// </summary>
public partial class RegisterMemoryView : UserControl
{
    public RegisterMemoryView()
    {
        InitializeComponent();
    }
    private void GoToOffsetTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var txtBox = (TextBox)sender;
            var regMemVM = DataContext as RegisterMemoryViewModel;
            if (regMemVM is not null)
            {
                // The view model reads the offset text itself; when it returns no cell, nothing is
                // scrolled.
                if (regMemVM.SelectCellByOffset(txtBox.Text) is RegisterCellViewModel regCellVM)
                {

                    int row = regCellVM.RowIndex;
                    var itemCount = RegisterTable.Items.Count;
                    // Guards the row range: with 10 items, rows 0 to 9 scroll and a row of 10 or
                    // of -1 is skipped.
                    if ((row > -1) && (row < itemCount))
                    {
                        // The scroll viewer is found by name inside the table's template, and
                        // scrolling is skipped when it can't be found.
                        ScrollViewer scrollViewer = VisualTree.FindChild<ScrollViewer>(RegisterTable, "RegisterTableScrollViewer");
                        if (scrollViewer is not null)
                        {
                            scrollViewer.ScrollToVerticalOffset(row);
                        }
                    }
                }
            }
        }
    }
    private void CopyTextBlock_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuItem menuItem)
        {
            return;
        }
        if (menuItem.Parent is not ContextMenu contextMenu)
        {
            return;
        }
        // The menu item must sit directly in a context menu that was opened on a text block; in
        // any other case nothing is copied.
        if (contextMenu.PlacementTarget is TextBlock textBlock)
        {
            Clipboard.SetText(textBlock.Text);
        }    
    }
}
