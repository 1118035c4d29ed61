/*
 * Supplies a call invoker that never contacts a server: every call kind completes at once with a
 * default response, a success status, empty metadata and a no-op dispose action. Streaming calls
 * get nested stubs, a reader that reports no messages and a writer that accepts and discards every
 * write. NullGrpcChannel returns this type from CreateCallInvoker, so generated clients can be
 * built on that channel and called without a connection.
 */
using System.Threading;
using System.Threading.Tasks;

namespace RICBox.Ipc;

using Grpc.Core;

/// <summary>
/// Used to provide an inert placeholder for conforming to the CallInvoker protocol.
/// </summary>
/// <remarks>cf. https://github.com/grpc/grpc-dotnet/blob/master/testing/Grpc.Net.Client.Tests/Infrastructure/NullCallInvoker.cs</remarks>
internal sealed class NullCallInvoker : CallInvoker
{
    /// <summary>
    /// Reader for server and duplex streams: MoveNext yields false on the first call, so an await
    /// foreach loop ends at once and Current is never read.
    /// </summary>
    private sealed class EmptyAsyncStreamReader<T> : IAsyncStreamReader<T>
    {
        public Task<bool> MoveNext(CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }

        public T Current { get; } = default!;
    }

    /// <summary>
    /// Writer for client and duplex streams; writes and completion finish synchronously and each
    /// message is dropped.
    /// </summary>
    private sealed class EmptyClientStreamWriter<T> : IClientStreamWriter<T>
    {
        public Task CompleteAsync()
        {
            return Task.CompletedTask;
        }

        public Task WriteAsync(T message)
        {
            return Task.CompletedTask;
        }

        public WriteOptions? WriteOptions { get; set; } = null!;
    }

    public override TResponse BlockingUnaryCall<TRequest, TResponse>(
        Method<TRequest, TResponse> method,
        string host,
        CallOptions options,
        TRequest request)
    {
        // For generated message classes default is null; the null-forgiving operator only silences
        // the nullable warning. If the call goes through LockingInterceptor, that null makes it
        // throw NullReferenceException.
        return default!;
    }

    public override AsyncUnaryCall<TResponse> AsyncUnaryCall<TRequest, TResponse>(
        Method<TRequest, TResponse> method,
        string host,
        CallOptions options,
        TRequest request)
    {
        // Arguments in order are the response task, the headers task, the status getter, the
        // trailers getter and the dispose action; both tasks are already complete.
        return new AsyncUnaryCall<TResponse>(
            Task.FromResult<TResponse>(default!),
            /* responseHeadersAsync: */
            Task.FromResult(Metadata.Empty),
            () => Status.DefaultSuccess,
            () => Metadata.Empty,
            () => { });
    }

    public override AsyncServerStreamingCall<TResponse> AsyncServerStreamingCall<TRequest, TResponse>(
        Method<TRequest, TResponse> method,
        string host,
        CallOptions options,
        TRequest request)
    {
        return new AsyncServerStreamingCall<TResponse>(
            new EmptyAsyncStreamReader<TResponse>(),
            /* responseHeadersAsync: */
            Task.FromResult(Metadata.Empty),
            () => Status.DefaultSuccess,
            () => Metadata.Empty,
            () => { });
    }

    public override AsyncClientStreamingCall<TRequest, TResponse> AsyncClientStreamingCall<TRequest, TResponse>(
        Method<TRequest, TResponse> method,
        string host,
        CallOptions options)
    {
        return new AsyncClientStreamingCall<TRequest, TResponse>(
            new EmptyClientStreamWriter<TRequest>(),
            Task.FromResult<TResponse>(default!),
            /* responseHeadersAsync: */
            Task.FromResult(Metadata.Empty),
            () => Status.DefaultSuccess,
            () => Metadata.Empty,
            () => { });
    }

    public override AsyncDuplexStreamingCall<TRequest, TResponse> AsyncDuplexStreamingCall<TRequest, TResponse>(
        Method<TRequest, TResponse> method,
        string host,
        CallOptions options)
    {
        return new AsyncDuplexStreamingCall<TRequest, TResponse>(
            new EmptyClientStreamWriter<TRequest>(),
            new EmptyAsyncStreamReader<TResponse>(),
            /* responseHeadersAsync: */
            Task.FromResult(Metadata.Empty),
            () => Status.DefaultSuccess,
            () => Metadata.Empty,
            () => { }
        );
    }
}
