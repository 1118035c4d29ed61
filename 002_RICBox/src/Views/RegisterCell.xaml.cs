/*
 * Code-behind for one register cell's text box. It follows the aggregator's selected-cell events:
 * the cell whose data context is the newly selected cell scrolls into view and takes focus. Clicks
 * and focus push the cell back into the shared selection, which closes the loop. Enter, Tab and
 * Escape decide whether typed text is committed, written to virtual memory or discarded.
 */
using JaldeVia.Core.Events;
using JaldeVia.UI.WPF.Common.Helpers;
using RICBox.Events;
using RICBox.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RICBox.Views;

public partial class RegisterCellView : UserControl, IHandleEvent<RegisterTableSelectedCellChanged>
{
    private readonly IEventAgg _eventAggregator;

    public RegisterCellView(IEventAgg eventAggregator)
    {
        // Unsubscribing on unload keeps the aggregator from holding on to views that have left the
        // visual tree; loading again subscribes again.
        Unloaded += RegisterCellView_Unloaded;
        // Subscribes again each time the view is loaded, after an unload has unsubscribed it.
        Loaded += (s, e) => _eventAggregator.Subscribe(this);

        _eventAggregator = eventAggregator;
        _eventAggregator.Subscribe(this);

        InitializeComponent();
    }

    private void RegisterCellView_Unloaded(object sender, RoutedEventArgs e)
    {
        _eventAggregator.Unsubscribe(this);
    }

    public void Handle(RegisterTableSelectedCellChanged e)
    {
        // Every subscribed cell gets each event, so only the cell bound to the selected view model
        // reacts.
        if (!ReferenceEquals(DataContext, e.SelectedCell))
        {
            return;
        }
        if (e.SelectedCell != null)
        {
            RegisterCellTextBox.BringIntoView();
            RegisterCellTextBox.Focus();
        }
    }
    private void RegisterCell_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (DataContext is RegisterCellViewModel editor
             && sender is FrameworkElement clickedCell)
        {
            // The early return stops a cell that is already selected from setting the selection
            // again, and so from raising another round of selection changes.
            if (editor == editor.RootMemoryViewModel.SelectedCell)
            {
                return;
            }
            editor.RootMemoryViewModel.SelectedCell = editor;
        }
    }
    private void RegisterCell_GotFocus(object sender, RoutedEventArgs e)
    {
        if (DataContext is RegisterCellViewModel editor
             && sender is FrameworkElement clickedCell)
        {
            if (editor == editor.RootMemoryViewModel.SelectedCell)
            {
                return;
            }
            // Focus reached by keyboard selects the cell in the same way a mouse click does.
            editor.RootMemoryViewModel.SelectedCell = editor;
        }
    }
    private void RegisterCell_LostFocus(object sender, RoutedEventArgs e)
    {
        if (DataContext is not RegisterCellViewModel)
        {
            return;
        }
        if (sender is DependencyObject obj)
        {
            var txtBox = System.Windows.Data.BindingOperations.GetBindingExpression(obj, TextBox.TextProperty);

            // UpdateTarget reloads the text from the view model, so text that was typed but not
            // committed is dropped when focus leaves.
            txtBox?.UpdateTarget();
        }
    }
    private void RegisterCell_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            var txtBox = System.Windows.Data.BindingOperations.GetBindingExpression(
                sender as DependencyObject,
                TextBox.TextProperty);
            // Enter only commits the text to the view model, without writing to memory, and leaves
            // the key unhandled.
            txtBox?.UpdateSource();
            return;
        }
        if (e.Key == Key.Tab)
        {
            var txtBox = System.Windows.Data.BindingOperations.GetBindingExpression(
                sender as DependencyObject,
                TextBox.TextProperty);
            // Tab commits the text and then writes the cell's value to virtual memory. The key
            // stays unhandled, so focus still moves on.
            txtBox?.UpdateSource();
            if (txtBox == null || txtBox.DataItem is not RegisterCellViewModel regCell)
            {
                return;
            }
            regCell.WriteValueToVirtualMemory();
            return;
        }
        if (e.Key == Key.Escape)
        {
            var txtBox = System.Windows.Data.BindingOperations.GetBindingExpression(
                sender as DependencyObject,
                TextBox.TextProperty);
            // Escape reverts the text to the bound value and removes keyboard focus from the cell.
            // Marking the key handled keeps it from travelling further.
            txtBox?.UpdateTarget();

            var textBox = sender as TextBox;
            if (textBox != null)
            {
                var focusScope = FocusManager.GetFocusScope(textBox);
                FocusManager.SetFocusedElement(focusScope, null);
                Keyboard.ClearFocus();
            }

            e.Handled = true;
            return;
        }

    }
}
