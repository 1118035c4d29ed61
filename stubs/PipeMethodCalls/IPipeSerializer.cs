// Stand-in for the PipeMethodCalls library (not served by NuGet): the serializer contract of its pipe calls.
namespace PipeMethodCalls;

/// <summary>
/// Turns call arguments, results and the call envelope into bytes and back.
/// </summary>
public interface IPipeSerializer
{
    byte[] Serialize(object? o);

    object? Deserialize(byte[] data, Type type);
}
