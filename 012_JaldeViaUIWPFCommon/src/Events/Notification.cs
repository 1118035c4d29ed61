using JaldeVia.UI.WPF.Common.Controls.Notifications;

namespace JaldeVia.UI.WPF.Common.Events;

/// <summary>
/// Asks the shell to queue a notification message; Configure fills the builder it is given.
/// </summary>
public class Notification
{
    public Func<NotificationMessageBuilder, NotificationMessageBuilder> Configure { get; init; } = builder => builder;
}
