using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace JaldeVia.Core.Events;

/// <summary>
/// Holds event handlers by event name without keeping their targets alive.
/// </summary>
public class WeakEventManager
{
    private readonly Dictionary<string, List<Subscription>> _handlers = [];

    public void AddEventHandler(Delegate? handler, [CallerMemberName] string eventName = "")
    {
        if (handler is null)
            return;
        lock (_handlers)
        {
            if (!_handlers.TryGetValue(eventName, out var list))
                _handlers[eventName] = list = [];
            list.Add(new Subscription(new WeakReference(handler.Target), handler.Method));
        }
    }

    public void RemoveEventHandler(Delegate? handler, [CallerMemberName] string eventName = "")
    {
        if (handler is null)
            return;
        lock (_handlers)
        {
            if (_handlers.TryGetValue(eventName, out var list))
            {
                var index = list.FindIndex(x => x.Handler == handler.Method && ReferenceEquals(x.Subscriber.Target, handler.Target));
                if (index >= 0)
                    list.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Calls the live handlers of <paramref name="eventName"/>; handlers whose target was collected are dropped.
    /// </summary>
    public void RaiseEvent(object? sender, EventArgs args, string eventName)
    {
        var calls = new List<(object? Target, MethodInfo Handler)>();
        lock (_handlers)
        {
            if (!_handlers.TryGetValue(eventName, out var list))
                return;
            // A static handler has no target and is never dropped.
            list.RemoveAll(x => !x.Handler.IsStatic && !x.Subscriber.IsAlive);
            foreach (var subscription in list)
            {
                var target = subscription.Subscriber.Target;
                if (target is not null || subscription.Handler.IsStatic)
                    calls.Add((target, subscription.Handler));
            }
        }

        foreach (var (target, handler) in calls)
            handler.Invoke(target, [sender, args]);
    }
}

public static class ExpressionExtensions
{
    /// <summary>
    /// The name of the property in a <c>() =&gt; Property</c> expression.
    /// </summary>
    public static string GetPropertyName<T>(this Expression<Func<T>> expression)
    {
        var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
        return body is MemberExpression member
            ? member.Member.Name
            : throw new ArgumentException("Expression must be a property access", nameof(expression));
    }
}
