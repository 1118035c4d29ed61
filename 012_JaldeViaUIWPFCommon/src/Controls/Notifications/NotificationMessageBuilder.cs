/*
 * Builds one notification message through chained calls and hands it to a manager for display.
 * Each setter writes onto the single Message made with the builder and returns the builder.
 * Dismiss opens a DismissBuilder whose methods attach a way of dismissing that same message
 * (button click, delay or token cancellation) and lead back to the outer builder. Queue gives the
 * message to the manager. The delay and token dismissals are registered through WhenQueued
 * callbacks that receive a manager, rather than being started when they are added.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace JaldeVia.UI.WPF.Common.Controls.Notifications;

/// <summary>
/// Fluent set-up of a notification message; Queue shows it.
/// </summary>
public class NotificationMessageBuilder
{
    public NotificationMessageBuilder(INotificationMessageManager manager)
    {
        Manager = manager;
    }

    public INotificationMessageManager Manager { get; }

    /// <summary>
    /// Made once per builder and shared by every call, including Queue, so changing the builder
    /// after Queue changes the message that is already queued.
    /// </summary>
    public NotificationMessage Message { get; } = new();

    public NotificationMessageBuilder Accent(string brush)
    {
        Message.Accent = ToBrush(brush);
        return this;
    }

    public NotificationMessageBuilder Background(string brush)
    {
        Message.Background = ToBrush(brush);
        return this;
    }

    public NotificationMessageBuilder HasBadge(string badge)
    {
        Message.Badge = badge;
        return this;
    }

    public NotificationMessageBuilder HasHeader(string header)
    {
        Message.Header = header;
        return this;
    }

    public NotificationMessageBuilder HasMessage(string message)
    {
        Message.Message = message;
        return this;
    }

    public NotificationMessageBuilder Animates(bool animates)
    {
        Message.Animates = animates;
        return this;
    }

    public NotificationMessageBuilder AnimationInDuration(TimeSpan duration)
    {
        Message.AnimationInDuration = duration;
        return this;
    }

    public NotificationMessageBuilder AnimationOutDuration(TimeSpan duration)
    {
        Message.AnimationOutDuration = duration;
        return this;
    }

    /// <summary>
    /// Adds one way of dismissing the message.
    /// </summary>
    public DismissBuilder Dismiss() => new(this);

    /// <summary>
    /// Returns the same message so the caller can keep it and dismiss it later.
    /// NotificationMessageManager ignores a second Queue of a message it already holds.
    /// </summary>
    public NotificationMessage Queue()
    {
        Manager.Queue(Message);
        return Message;
    }

    /// <summary>
    /// WPF's BrushConverter parses the text, for example a colour name such as "Red" or a hex form
    /// such as "#FF0000", into a Brush.
    /// </summary>
    private static Brush ToBrush(string brush) => (Brush)new BrushConverter().ConvertFromString(brush)!;

    public class DismissBuilder
    {
        private readonly NotificationMessageBuilder _builder;

        public DismissBuilder(NotificationMessageBuilder builder)
        {
            _builder = builder;
        }

        /// <summary>
        /// A button that runs <paramref name="onClick"/> and dismisses the message.
        /// </summary>
        public NotificationMessageBuilder WithButton(string content, Action<Button> onClick)
        {
            // The caller's handler runs before the dismissal, so if onClick throws, the message
            // stays on show.
            _builder.Message.AddButton(content, button =>
            {
                onClick(button);
                _builder.Manager.Dismiss(_builder.Message);
            });
            return _builder;
        }

        /// <summary>
        /// Dismisses the message this long after it is queued.
        /// </summary>
        public NotificationMessageBuilder WithDelay(TimeSpan delay)
        {
            // The delay counts from when the message is queued, not from this call. The
            // continuation runs off the UI thread, so the dismissal is moved to the UI thread,
            // where the bound Messages collection lives.
            _builder.Message.WhenQueued(manager =>
                Task.Delay(delay).ContinueWith(_ => Stylet.Execute.OnUIThread(() => manager.Dismiss(_builder.Message))));
            return _builder;
        }

        /// <summary>
        /// Dismisses the message when the token is cancelled.
        /// </summary>
        public NotificationMessageBuilder WithCancellationToken(CancellationToken cancellationToken)
        {
            // If the token is already cancelled when the message is queued, Register runs the
            // callback at once. Otherwise it runs on the thread that cancels, so the dismissal is
            // moved to the UI thread.
            _builder.Message.WhenQueued(manager =>
                cancellationToken.Register(() => Stylet.Execute.OnUIThread(() => manager.Dismiss(_builder.Message))));
            return _builder;
        }
    }
}

public static class NotificationMessageBuilderExtensions
{
    /// <summary>
    /// This is the entry point of the fluent chain, for example
    /// manager.CreateMessage().HasMessage("Saved").Queue().
    /// </summary>
    public static NotificationMessageBuilder CreateMessage(this INotificationMessageManager manager) => new(manager);
}
