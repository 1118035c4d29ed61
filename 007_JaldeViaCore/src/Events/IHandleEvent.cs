namespace JaldeVia.Core.Events;

/// <summary>
/// Marker for objects that handle messages of an <see cref="IEventAgg"/>.
/// </summary>
public interface IHandleEvent
{
}

/// <summary>
/// Receives the messages of type <typeparamref name="TEvent"/> (and derived types) published to the channels the
/// implementer subscribed to.
/// </summary>
public interface IHandleEvent<in TEvent> : IHandleEvent
{
    void Handle(TEvent e);
}
