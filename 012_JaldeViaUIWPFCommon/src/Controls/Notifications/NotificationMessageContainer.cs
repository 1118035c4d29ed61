/*
 * An ItemsControl whose items are the bound manager's Messages. Queue and Dismiss change that
 * collection, and the control follows through its change notifications.
 */
using System.Windows;
using System.Windows.Controls;

namespace JaldeVia.UI.WPF.Common.Controls.Notifications;

/// <summary>
/// Shows the messages of the bound <see cref="Manager"/>, newest last.
/// </summary>
public class NotificationMessageContainer : ItemsControl
{
    /// <summary>
    /// Setting Manager to null, or to an object that is not a manager, sets ItemsSource to null and
    /// empties the control.
    /// </summary>
    public static readonly DependencyProperty ManagerProperty = DependencyProperty.Register(
        nameof(Manager), typeof(INotificationMessageManager), typeof(NotificationMessageContainer),
        new PropertyMetadata(null, (d, e) => ((NotificationMessageContainer)d).ItemsSource = (e.NewValue as INotificationMessageManager)?.Messages));

    public INotificationMessageManager? Manager
    {
        get => (INotificationMessageManager?)GetValue(ManagerProperty);
        set => SetValue(ManagerProperty, value);
    }
}
