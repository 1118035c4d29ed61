// Stand-in for PipeMethodCalls.PipeClient<T> (not served by NuGet): calls the methods of T on a PipeServer<T>
// over a named pipe (System.IO.Pipes).
using System.IO.Pipes;
using System.Linq.Expressions;

namespace PipeMethodCalls;

/// <summary>
/// Each call writes one request and takes the next message read from the pipe as its reply; an
/// error reported by the server is thrown here as InvalidOperationException, whereas
/// PipeMethodCalls throws its own PipeInvokeFailedException.
/// </summary>
public class PipeClient<TRequesting> : IDisposable where TRequesting : class
{
    private readonly IPipeSerializer _serializer;
    private readonly NamedPipeClientStream _pipe;
    private Action<string> _logger = _ => { };

    public PipeClient(IPipeSerializer serializer, string pipeName)
    {
        _serializer = serializer;
        _pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
    }

    public void SetLogger(Action<string> logger)
    {
        _logger = logger;
    }

    /// <summary> Waits until the server accepts the connection or the token is cancelled. </summary>
    public async Task ConnectAsync(CancellationToken cancellationToken = default)
    {
        _logger("Connecting");
        await _pipe.ConnectAsync(cancellationToken);
        _logger("Connected");
    }

    public async Task InvokeAsync(Expression<Action<TRequesting>> expression, CancellationToken cancellationToken = default)
    {
        await CallAsync((MethodCallExpression)expression.Body, cancellationToken);
    }

    public async Task<TResult> InvokeAsync<TResult>(Expression<Func<TRequesting, TResult>> expression, CancellationToken cancellationToken = default)
    {
        byte[]? result = await CallAsync((MethodCallExpression)expression.Body, cancellationToken);
        return (TResult)_serializer.Deserialize(result!, typeof(TResult))!;
    }

    private async Task<byte[]?> CallAsync(MethodCallExpression call, CancellationToken cancellationToken)
    {
        // The arguments are evaluated here, on the client, and only their values travel.
        var request = new PipeMessage
        {
            Method = call.Method.Name,
            Args = call.Arguments
                .Select(a => _serializer.Serialize(Expression.Lambda<Func<object?>>(Expression.Convert(a, typeof(object))).Compile()()))
                .ToArray(),
        };

        _logger($"Calling {request.Method}");
        await PipeMessage.WriteAsync(_pipe, _serializer, request, cancellationToken);
        PipeMessage response = await PipeMessage.ReadAsync(_pipe, _serializer, cancellationToken)
            ?? throw new IOException($"The pipe closed before {request.Method} returned");
        if (response.Error is not null)
            throw new InvalidOperationException($"{request.Method} failed on the server: {response.Error}");

        _logger($"{request.Method} returned");
        return response.Result;
    }

    public void Dispose()
    {
        _pipe.Dispose();
    }
}
