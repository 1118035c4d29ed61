using System;
using System.Collections.Concurrent;
using System.Threading;
using Grpc.Core;
using Microsoft.Extensions.Caching.Memory;
using Ixtenor.Ipc.Generated.App;
using Ixtenor.Ipc.Generated.Device;
using Ixtenor.Ipc.Generated.Product;
using Ixtenor.Ipc.Generated.RegisterProgrammer;
using Ixtenor.Ipc.Generated.StatusMonitor;
using Ixtenor.Ipc.Generated.VirtualMemory;

namespace RICBox.Ipc;
/// <summary>
/// Exposes the services, events and shared states that the IPC object use
/// during normal operation.
/// </summary>
public interface IIpcState
{
    /// <summary>
    /// Entrypoint for launching calls.
    /// </summary>
    ChannelBase GrpcChannel { get; }

    /// <summary>
    /// The service to use when launching calls. Since the
    /// RPC is outboud this is always a blocking call.
    /// </summary>
    CallInvoker GrpcCallInvoker { get; }
    /// <summary>
    /// This flag is set when the product reports that is
    /// initialized. After that many event handlers bypass their locks
    /// as they confirm the product state before they respond to a request.
    /// </summary>
    /// <remarks>
    /// This is set inside the event handler that handled the InitComplete
    /// event.
    ///
    /// This can be reset by calls to Destroy();
    /// </remarks>
    bool ProductInitialized { get; set; }
    /// <summary>
    /// Pending actions pending to be executed while the main thread are
    /// waiting on an RPC call. These are invoked in a fire and forget
    /// manner by the thread handling the RPC call.
    /// </summary>
    /// <remarks>
    /// Only events that doens't expect a return from the GUI handler
    /// should be queued.
    /// </remarks>
    ConcurrentQueue<Action> DeferredQueue { get; }
    /// <summary>
    /// Synchronization object used synchronize on state changes.
    /// </summary>
    /// <remarks>
    /// This is employed to avoid deadlocking. All calls in the interface
    /// client hold this semeaphore during a call. While event handlers may
    /// or may not do so. This is to avoid deadlocking situations.
    ///
    /// cf. LockingInterceptor
    ///
    /// This is known when the events have been handled after issuing a call.
    /// </remarks>
    ManualResetEventSlim EventsComplete { get; }

    /// <summary>
    /// Client stub for <see cref="AppService"/>.
    /// </summary>
    AppService.AppServiceClient AppClient { get; }

    /// <summary>
    /// Client stub for <see cref="Product.ProductService"/>.
    /// </summary>
    ProductService.ProductServiceClient ProductClient { get; }

    /// <summary>
    /// Client stub for <see cref="Device.DeviceService"/>.
    /// </summary>
    DeviceService.DeviceServiceClient DeviceClient { get; }

    /// <summary>
    /// Client stub for <see cref="RegisterProgrammer.RegisterProgrammerService"/>.
    /// </summary>
    RegisterProgrammerService.RegisterProgrammerServiceClient RegisterProgrammerClient { get; }

    /// <summary>
    /// Client stub for <see cref="VirtualMemory.VirtualMemoryService"/>.
    /// </summary>
    VirtualMemoryService.VirtualMemoryServiceClient VirtualMemoryClient { get; }

    /// <summary>
    /// Client stub for <see cref="StatusMonitor.StatusMonService"/>.
    /// </summary>
    StatusMonService.StatusMonServiceClient StatusMonClient { get; }

    /// <summary>
    /// Global cache.
    /// </summary>
    IMemoryCache Cache { get; }

    /// <summary>
    /// Synchronously block the RPC calling thread until the event handling has
    /// been completed.
    /// </summary>
    void WaitForEvents();

}
