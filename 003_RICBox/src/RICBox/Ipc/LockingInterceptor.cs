/*
 * Wraps each blocking unary gRPC call: once the product is initialized, it resets the
 * events-complete signal before the call and waits for events afterwards. It then drains the
 * shared deferred queue on a worker task and blocks up to 180 seconds for it before it returns the
 * response.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RICBox.Ipc;

using Grpc.Core;
using Grpc.Core.Interceptors;
using NLog;

public class LockingInterceptor(IIpcState state) : Interceptor
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    public override TResponse BlockingUnaryCall<TRequest, TResponse>(TRequest request,
        ClientInterceptorContext<TRequest, TResponse> context, BlockingUnaryCallContinuation<TRequest, TResponse> continuation)
    {
        // The reset must come before the call, or WaitForEvents could return at once on a signal
        // left set by an earlier call.
        if (state.ProductInitialized)
            state.EventsComplete.Reset();
        var res = continuation(request, context);
        if (state.ProductInitialized)
            state.WaitForEvents();
        var noEvents = new ManualResetEventSlim();
        Task.Run(() =>
        {
            try
            {
                while (true)
                {
                    while (state.DeferredQueue.TryDequeue(out var deferredAction))
                    {
                        deferredAction();
                    }

                    // Another check after the inner loop catches actions queued after TryDequeue
                    // last failed, so those run in this same pass.
                    if (state.DeferredQueue.IsEmpty)
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Exception execution the deferred queue for {request}");
                throw;
            }
            finally
            {
                noEvents.Set();
            }
        });
        if (!noEvents.Wait(TimeSpan.FromSeconds(180)))
            throw new TimeoutException("Timed out waiting for deferred actions.");
        if (res == null)
            throw new NullReferenceException();
        return res;
    }
}
