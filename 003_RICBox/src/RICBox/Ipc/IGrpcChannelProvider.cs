/*
 * Contract for a source that builds a gRPC client channel on request.
 */
using Grpc.Net.Client;

namespace RICBox.Ipc;

public interface IGrpcChannelProvider
{
    GrpcChannel CreateChannel();
}
