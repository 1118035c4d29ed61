namespace RICBox.Ipc;

using Grpc.Core;

/// <summary>
/// Used to provide an inert placeholder for conforming to the CallInvoker protocol.
/// </summary>
/// <remarks>cf. https://github.com/grpc/grpc-dotnet/blob/master/testing/Grpc.Net.Client.Tests/Infrastructure/NullGrpcChannel.cs</remarks>
internal sealed class NullGrpcChannel : ChannelBase
{
    /// <summary>
    /// The target is an empty string because no connection is ever made.
    /// </summary>
    public NullGrpcChannel()
        : base(string.Empty) { }

    /// <summary>
    /// Each call returns a new invoker, and no calls made through it reach a server.
    /// </summary>
    public override CallInvoker CreateCallInvoker() => new NullCallInvoker();
}
