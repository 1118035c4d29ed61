using System.Collections.ObjectModel;

namespace JaldeVia.UI.WPF.Common.Controls.Notifications;

/// <summary>
/// Holds the notification messages on show; a <see cref="NotificationMessageContainer"/> bound to it displays them.
/// </summary>
public interface INotificationMessageManager
{
    ObservableCollection<NotificationMessage> Messages { get; }

    void Queue(NotificationMessage message);

    void Dismiss(NotificationMessage message);
}

public class NotificationMessageManager : INotificationMessageManager
{
    public ObservableCollection<NotificationMessage> Messages { get; } = [];

    /// <summary>
    /// Shows the message and starts its timed or cancellable dismissals.
    /// </summary>
    public void Queue(NotificationMessage message)
    {
        if (Messages.Contains(message))
            return;
        Messages.Add(message);
        message.OnQueued(this);
    }

    /// <summary>
    /// Removes the message, after its fade-out when it animates.
    /// </summary>
    public void Dismiss(NotificationMessage message)
    {
        if (Messages.Contains(message))
            message.AnimateOut(() => Messages.Remove(message));
    }
}
