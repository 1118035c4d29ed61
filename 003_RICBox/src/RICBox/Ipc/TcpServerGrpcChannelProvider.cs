using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using CliWrap;
using Grpc.Net.Client;
using NLog;

namespace RICBox.Ipc;

/// <summary>
/// Provides a grpc-channel to an external python process.
/// The process is launched when then channel is created. It is launched using the given pyenv.
///
/// For communicate it uses TCP sockets. The comunication may start either on the python side or
/// the host sude. On the host side it examines the system for the first open port to use. This
/// allows multiple servers to run at once without conflict.
/// It then launches the python RPC server with `--callback-port {port}` so that it will call
/// back for initialization.
/// This process uses a `TcpListener` to listen for the callback. When the call back is
/// made it will get the port the python side made a gRPC connection and retun the associated
/// gRPC channel.
///
/// The disposing of the channel will shut down the external gRPC server.
/// </summary>
public class TcpServerGrpcChannelProvider(
    string id,
    string pyenvPath,
    CancellationToken ipcToken) : IGrpcChannelProvider
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
    private readonly string _id = id;
    private readonly string _pyenvPath = pyenvPath;
    private readonly CancellationToken _ipcToken = ipcToken;

    public string Id => _id;
    /// <summary>
    /// Uses the last four characters of the id, so an id shorter than four characters throws.
    /// </summary>
    public string PythonLoggerSlug => $"Python({Id[^4..]})";

    public GrpcChannel CreateChannel()
    {
        // First get an open port on the host
        TcpListener localListener = new(IPAddress.Loopback, 0);
        localListener.Start();
        // Binding to port 0 lets the OS pick a free loopback port; that port is passed to the
        // child process for the callback.
        var callbackPort = ((IPEndPoint)localListener.LocalEndpoint!).Port;
        CliWrap.CommandTask<CliWrap.CommandResult>? serverCommand = null;
        try
        {

            // Launch the python process
            _logger.Info($"Creating new python logger for {_id}");
            // Standard output and error are piped to empty delegates, so the child's console
            // output is discarded.
            serverCommand = Cli.Wrap($"{_pyenvPath}\\python.exe")
                .WithArguments(new[] { "-m", "ixtenor.rpc.grpc_server", "--id", _id ?? string.Empty, "--callback-port", callbackPort.ToString() })
                .WithStandardOutputPipe(PipeTarget.ToDelegate(s =>
                {
                }))
                .WithStandardErrorPipe(PipeTarget.ToDelegate((s) =>
                {
                }))
                .ExecuteAsync(_ipcToken);

            // Wait for the callback and return the gRPC channel
            using CancellationTokenSource cts = new(TimeSpan.FromSeconds(30));
            // Polls every 10 ms for up to 30 seconds. Cancelling ipcToken does not end this wait
            // early.
            while (!cts.IsCancellationRequested)
            {
                if (localListener.Pending())
                    break;
                Thread.Sleep(10);
            }

            if (cts.IsCancellationRequested)
                throw new IOException("Timed out waiting for python gRPC server.");

            using var client = localListener.AcceptTcpClient();
            // The callback payload is exactly four bytes holding the server port.
            Span<byte> buff = stackalloc byte[4];

            // Ensure we can read port from the stream.
            if (client.GetStream().Read(buff) != 4)
                throw new IOException("Unexpected payload during python gRPC initialization");

            // BitConverter uses the host's byte order, so both sides must agree on it; on a
            // little-endian host, the bytes 0x39 0x30 0x00 0x00 give port 12345.
            var serverPort = BitConverter.ToInt32(buff);
            // Port 0 is rejected together with anything outside 1 to 65535.
            if (serverPort < IPEndPoint.MinPort + 1 || serverPort > IPEndPoint.MaxPort)
                throw new IOException("Unexpected payload during python gRPC initialization");

            return GrpcChannel.ForAddress($"http://127.0.0.1:{serverPort}", new GrpcChannelOptions
            {
                HttpHandler = new HttpClientHandler
                {
                    UseProxy = false,
                }
            });
        }
        catch
        {
            // On any failure, including a timeout, the started process is killed so it does not
            // outlive the failed setup.
            if (serverCommand?.ProcessId > 0)
            {
                try
                {
                    System.Diagnostics.Process.GetProcessById(serverCommand?.ProcessId ?? 0).Kill();
                }
                catch
                {
                    // Ignore. Meant to ensure that the process attached to the task is killed.
                }
            }

            throw;

        }finally
        {
            try
            {
                // The listener is only needed for the handshake and is stopped whether or not
                // setup succeeds.
                localListener.Stop();
            }
            catch
            {
                // Ignore
            }
        }
    }
}
