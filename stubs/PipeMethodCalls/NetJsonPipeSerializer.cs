// Stand-in for PipeMethodCalls.NetJson (not served by NuGet): the System.Text.Json serializer of the pipe calls.
using System.Text.Json;

namespace PipeMethodCalls.NetJson;

public class NetJsonPipeSerializer : IPipeSerializer
{
    public byte[] Serialize(object? o)
    {
        return JsonSerializer.SerializeToUtf8Bytes(o, o?.GetType() ?? typeof(object));
    }

    public object? Deserialize(byte[] data, Type type)
    {
        return JsonSerializer.Deserialize(data, type);
    }
}
