namespace JaldeVia.Core.Events;

/// <summary>
/// Hub that delivers published messages to the <see cref="IHandleEvent{TEvent}"/> handlers of its subscribers.
/// </summary>
public interface IEventAgg
{
    /// <summary>
    /// Subscribes to the given channels, or to the default channel when none is given. Subscribers are held weakly.
    /// </summary>
    void Subscribe(object subscriber, params string[] channels);

    void Unsubscribe(object subscriber);

    void Publish(object message, string channel = EventAgg.DefaultChannel);

    void PublishOnUIThread(object message, string channel = EventAgg.DefaultChannel);
}
