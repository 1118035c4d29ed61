/*
 * Pairs a weakly referenced subscriber with the handler method to invoke on it, so the
 * subscription never keeps the subscriber alive; only the handler is null-checked.
 */
using System;
using System.Reflection;

namespace JaldeVia.Core.Events
{
    internal readonly struct Subscription
    {
        public Subscription(in WeakReference subscriber, in MethodInfo handler)
        {
            ArgumentNullException.ThrowIfNull(handler, nameof(handler));

            Subscriber = subscriber;
            Handler = handler;
        }

        public WeakReference Subscriber { get; }

        public MethodInfo Handler { get; }
    }
}
