// Stand-in for PipeMethodCalls.PipeServer<T> (not served by NuGet): serves the methods of T to one PipeClient<T>
// over a named pipe (System.IO.Pipes).
using System.IO.Pipes;
using System.Reflection;

namespace PipeMethodCalls;

public class PipeServer<THandling> : IDisposable where THandling : class
{
    private readonly IPipeSerializer _serializer;
    private readonly Func<THandling> _handlerFactory;
    private readonly NamedPipeServerStream _pipe;
    private Task? _serving;

    public PipeServer(IPipeSerializer serializer, string pipeName, Func<THandling> handlerFactory)
    {
        _serializer = serializer;
        _handlerFactory = handlerFactory;
        // Several instances may listen on one name, so a host can wait for the next client while one is served.
        _pipe = new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances,
            PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
    }

    /// <summary> Waits for a client, then answers its calls in the background until it closes the pipe. </summary>
    public async Task WaitForConnectionAsync(CancellationToken cancellationToken = default)
    {
        await _pipe.WaitForConnectionAsync(cancellationToken);
        _serving = Task.Run(() => ServeAsync(cancellationToken), cancellationToken);
    }

    public Task WaitForRemotePipeCloseAsync(CancellationToken cancellationToken = default)
    {
        return (_serving ?? throw new InvalidOperationException("Not connected")).WaitAsync(cancellationToken);
    }

    private async Task ServeAsync(CancellationToken cancellationToken)
    {
        while (await PipeMessage.ReadAsync(_pipe, _serializer, cancellationToken) is { } request)
        {
            var response = new PipeMessage();
            try
            {
                MethodInfo method = typeof(THandling).GetMethods()
                    .Single(m => m.Name == request.Method && m.GetParameters().Length == request.Args!.Length);
                object?[] args = method.GetParameters()
                    .Select((p, i) => _serializer.Deserialize(request.Args![i], p.ParameterType))
                    .ToArray();
                object? result = method.Invoke(_handlerFactory(), args);
                if (method.ReturnType != typeof(void))
                    response.Result = _serializer.Serialize(result);
            }
            catch (Exception e)
            {
                response.Error = (e as TargetInvocationException)?.InnerException?.Message ?? e.Message;
            }

            await PipeMessage.WriteAsync(_pipe, _serializer, response, cancellationToken);
        }
    }

    public void Dispose()
    {
        _pipe.Dispose();
    }
}
