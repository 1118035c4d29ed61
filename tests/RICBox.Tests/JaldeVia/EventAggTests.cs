/*
 * EventAgg delivers a published message to the handlers subscribed for its type on the same
 * channel, unnamed or named, until they unsubscribe. The second test shows that a handler nobody
 * else references is collected and gets nothing, so subscribing does not keep it alive.
 */
using System.Runtime.CompilerServices;
using JaldeVia.Core.Events;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class EventAggTests
{
    private record Ping(int N);

    private class Handler(List<int> received) : IHandleEvent<Ping>
    {
        public void Handle(Ping e) => received.Add(e.N);
    }

    [Fact]
    public void Publish_reaches_subscribers_of_the_channel_until_unsubscribed()
    {
        var agg = new EventAgg();
        List<int> onDefault = [], onChannel = [];
        var defaultHandler = new Handler(onDefault);
        var channelHandler = new Handler(onChannel);
        agg.Subscribe(defaultHandler);
        agg.Subscribe(channelHandler, "Reg");

        agg.Publish(new Ping(1));
        agg.Publish(new Ping(2), "Reg");
        agg.Publish("not a ping");
        agg.Unsubscribe(defaultHandler);
        agg.Publish(new Ping(3));

        // Ping 1 reaches only the default handler and ping 2 only the "Reg" one, the string
        // matches no handler, and ping 3 comes after the default handler has left.
        Assert.Equal([1], onDefault);
        Assert.Equal([2], onChannel);
    }

    [Fact]
    public void Collected_subscriber_gets_nothing()
    {
        var agg = new EventAgg();
        List<int> received = [];
        SubscribeTemporary(agg, received);

        // WaitForPendingFinalizers after Collect lets the unreferenced handler be gone before
        // Publish runs.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        agg.Publish(new Ping(1));

        Assert.Empty(received);
    }

    /// <summary>
    /// NoInlining keeps the new Handler inside a separate frame, so no local of the test method
    /// holds it during the collection.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void SubscribeTemporary(EventAgg agg, List<int> received) => agg.Subscribe(new Handler(received));
}
