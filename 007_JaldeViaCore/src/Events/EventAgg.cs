using System.Reflection;
using System.Runtime.ExceptionServices;

namespace JaldeVia.Core.Events;

/// <summary>
/// Weak event aggregator: a message reaches every live subscriber on its channel that implements
/// <see cref="IHandleEvent{TEvent}"/> for the message's type or a base of it.
/// </summary>
public class EventAgg : IEventAgg
{
    public const string DefaultChannel = "DefaultChannel";

    /// <summary>
    /// The application's aggregator, for code that is not created through dependency injection.
    /// </summary>
    public static IEventAgg Current { get; set; }

    private readonly IDispatcher? _dispatcher;
    private readonly object _lock = new();
    private readonly List<(Subscription Subscription, Type MessageType, string[] Channels)> _subscriptions = [];

    /// <param name="dispatcher">Runs <see cref="PublishOnUIThread"/>; without one it publishes on the calling thread.</param>
    public EventAgg(IDispatcher? dispatcher = null) => _dispatcher = dispatcher;

    public void Subscribe(object subscriber, params string[] channels)
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        if (channels.Length == 0)
            channels = [DefaultChannel];

        var handlers = subscriber.GetType().GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandleEvent<>));
        var reference = new WeakReference(subscriber);
        lock (_lock)
        {
            _subscriptions.RemoveAll(x => ReferenceEquals(x.Subscription.Subscriber.Target, subscriber));
            foreach (var handler in handlers)
                _subscriptions.Add((new Subscription(reference, handler.GetMethod(nameof(IHandleEvent<object>.Handle))!), handler.GetGenericArguments()[0], channels));
        }
    }

    public void Unsubscribe(object subscriber)
    {
        lock (_lock)
            _subscriptions.RemoveAll(x => ReferenceEquals(x.Subscription.Subscriber.Target, subscriber));
    }

    public void Publish(object message, string channel = DefaultChannel)
    {
        ArgumentNullException.ThrowIfNull(message);
        var deliveries = new List<(object Target, MethodInfo Handler)>();
        lock (_lock)
        {
            _subscriptions.RemoveAll(x => !x.Subscription.Subscriber.IsAlive);
            foreach (var (subscription, messageType, channels) in _subscriptions)
            {
                if (messageType.IsInstanceOfType(message) && channels.Contains(channel) && subscription.Subscriber.Target is { } target)
                    deliveries.Add((target, subscription.Handler));
            }
        }

        // Handlers run outside the lock, so they may subscribe, unsubscribe and publish themselves.
        foreach (var (target, handler) in deliveries)
        {
            try
            {
                handler.Invoke(target, [message]);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is not null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    public void PublishOnUIThread(object message, string channel = DefaultChannel)
    {
        if (_dispatcher is null)
            Publish(message, channel);
        else
            _dispatcher.RunOnUiAsync(() => Publish(message, channel));
    }
}
