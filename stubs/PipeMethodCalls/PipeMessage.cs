// Stand-in for the PipeMethodCalls library (not served by NuGet): the message both ends exchange,
// written to the pipe as a 4-byte length followed by the serialized message.
namespace PipeMethodCalls;

public class PipeMessage
{
    /// <summary> The called method's name (requests only). </summary>
    public string? Method { get; set; }

    /// <summary> Each argument, serialized on its own (requests only). </summary>
    public byte[][]? Args { get; set; }

    /// <summary> The serialized return value; null for a void method (responses only). </summary>
    public byte[]? Result { get; set; }

    /// <summary> The exception message when the call failed on the server (responses only). </summary>
    public string? Error { get; set; }

    internal static async Task WriteAsync(Stream stream, IPipeSerializer serializer, PipeMessage message, CancellationToken cancellationToken)
    {
        byte[] data = serializer.Serialize(message);
        await stream.WriteAsync(BitConverter.GetBytes(data.Length), cancellationToken);
        await stream.WriteAsync(data, cancellationToken);
        await stream.FlushAsync(cancellationToken);
    }

    /// <summary> Returns null when the other end has closed the pipe. </summary>
    internal static async Task<PipeMessage?> ReadAsync(Stream stream, IPipeSerializer serializer, CancellationToken cancellationToken)
    {
        var length = new byte[4];
        if (!await ReadExactlyOrEndAsync(stream, length, cancellationToken))
            return null;

        var data = new byte[BitConverter.ToInt32(length)];
        if (!await ReadExactlyOrEndAsync(stream, data, cancellationToken))
            return null;

        return (PipeMessage?)serializer.Deserialize(data, typeof(PipeMessage));
    }

    private static async Task<bool> ReadExactlyOrEndAsync(Stream stream, byte[] buffer, CancellationToken cancellationToken)
    {
        try
        {
            await stream.ReadExactlyAsync(buffer, cancellationToken);
            return true;
        }
        catch (EndOfStreamException)
        {
            return false;
        }
    }
}
