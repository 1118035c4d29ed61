/*
 * Keyboard and mouse handling between a search text box and a search-history list box. Down in the
 * text box opens the history and moves focus into it. Enter, or a left click on an entry, runs
 * SearchByItem. Escape hides the history and refocuses the text box, and a double-click reopens a
 * non-empty history. Each handler returns early when the sender or its DataContext is not the
 * expected type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RICBox.ViewModels;

namespace RICBox.Views
{
    public partial class ConfigurationSearchTabView : UserControl
    {
        public ConfigurationSearchTabView()
        {
            InitializeComponent();
        }

        private void SearchHistoryListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not ListBox listBox) return;
            if (listBox.DataContext is not ConfigurationSearchTabViewModel viewModel) return;

            // Set for every key, including ones without a case, so the key press does not reach
            // handlers further up the tree.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Enter:
                    if (listBox.SelectedItem is string item && item.Length > 0)
                    {
                        viewModel.SearchByItem(item);
                    }
                    break;
                case Key.Escape:
                    viewModel.IsSearchHistoryVisible = false;
                    SearchTextBox.Focus();
                    // return skips the focus move below, leaving focus in the search box.
                    return;
                // MoveCurrentToPrevious returns false once it passes the first item, so the
                // position is clamped back to the first; Down clamps to the last the same way.
                case Key.Up:
                    if (!listBox.Items.MoveCurrentToPrevious())
                    {
                        listBox.Items.MoveCurrentToFirst();
                    }
                    break;
                case Key.Down:
                    if (!listBox.Items.MoveCurrentToNext())
                    {
                        listBox.Items.MoveCurrentToLast();
                    }
                    break;
            }

            // With a non-empty item selected, keyboard focus moves from the focused element to the
            // next one in traversal order.
            if (listBox.SelectedItem is string selectedItem && selectedItem.Length > 0)
            {
                (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void SearchHistoryListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is not ListBox listBox) return;
            if (listBox.DataContext is not ConfigurationSearchTabViewModel viewModel) return;
            
            // Only the left button triggers selection and search.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var parent = e.MouseDevice.Target as DependencyObject;
                // Walks up the visual tree from the clicked element until a ListBoxItem is found.
                // If none is found, parent ends as null and nothing happens.
                while (parent is not null && (parent = VisualTreeHelper.GetParent(parent)) is not null)
                {
                    // For some reason the SelectedItem is not set so we will find it ourselves
                    if (parent is ListBoxItem)
                    {
                        break;
                    }
                }
                
                if (parent is ListBoxItem item)
                {
                    listBox.SelectedItem = item.DataContext;
                    viewModel.SearchByItem(listBox.SelectedValue as string);
                }
            }
        }

        private void SearchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not TextBox textBox) return;
            if (textBox.DataContext is not ConfigurationSearchTabViewModel viewModel) return;
            
            if (e.Key == Key.Down)
            {
                e.Handled = true;
                viewModel.IsSearchHistoryVisible = true;
                SearchHistoryListBox.Focus();
                
                SearchHistoryListBox.Items.MoveCurrentToFirst();
                (Keyboard.FocusedElement as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
            else if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // Unlike list entries, the text box contents are searched even when empty.
                viewModel.SearchByItem(textBox.Text);
            }
        }

        private void SearchTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is not TextBox textBox) return;
            if (textBox.DataContext is not ConfigurationSearchTabViewModel viewModel) return;

            if (viewModel.SearchHistory.Count > 0)
            {
                // Clears the old selection before showing the list, so no previous entry appears
                // picked.
                SearchHistoryListBox.UnselectAll();
                viewModel.IsSearchHistoryVisible = true;
            }
        }
    }
}
