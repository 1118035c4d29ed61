using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RICBox.Views;

/// <summary>
/// The Manual connection tab: adapter, protocol and an editor for each of their settings records.
/// </summary>
public partial class ConfigureConnectionManualView : UserControl
{
    public ConfigureConnectionManualView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The settings records differ per adapter and protocol, so the editor lists a check box or a text box bound to each
    /// of the record's settable properties.
    /// </summary>
    private void SettingsEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var editor = (ItemsControl)sender;
        editor.Items.Clear();
        if (e.NewValue is null)
        {
            return;
        }

        foreach (var property in e.NewValue.GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
        {
            var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            row.Children.Add(new TextBlock { Text = property.Name, Width = 140, VerticalAlignment = VerticalAlignment.Center });
            FrameworkElement input = property.PropertyType == typeof(bool) ? new CheckBox() : new TextBox();
            input.SetBinding(input is CheckBox ? CheckBox.IsCheckedProperty : TextBox.TextProperty, new Binding(property.Name));
            row.Children.Add(input);
            editor.Items.Add(row);
        }
    }
}
