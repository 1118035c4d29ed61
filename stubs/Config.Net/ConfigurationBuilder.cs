// Stand-in for Config.Net (not served by NuGet): new ConfigurationBuilder<T>().UseJsonFile(path).Build() gives an object
// implementing the settings interface T whose properties read and write that JSON file.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Config.Net;

public class ConfigurationBuilder<TInterface> where TInterface : class
{
    internal string? JsonFilePath { get; set; }

    public TInterface Build()
    {
        var settings = DispatchProxy.Create<TInterface, JsonFileSettings>();
        ((JsonFileSettings)(object)settings).FilePath = JsonFilePath ?? throw new InvalidOperationException("No store given: call UseJsonFile first.");
        return settings;
    }
}

public static class ConfigurationBuilderExtensions
{
    public static ConfigurationBuilder<TInterface> UseJsonFile<TInterface>(this ConfigurationBuilder<TInterface> builder, string jsonFilePath)
        where TInterface : class
    {
        builder.JsonFilePath = jsonFilePath;
        return builder;
    }
}

/// <summary>
/// Each property is a key of the file's top-level object: a get reads the file (a missing key gives the type's default),
/// a set writes the whole file at once.
/// </summary>
public class JsonFileSettings : DispatchProxy
{
    private static readonly JsonSerializerOptions WriteOptions = new() { WriteIndented = true };
    private readonly object _lock = new();

    internal string FilePath { get; set; } = "";

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
    {
        var name = targetMethod!.Name;
        lock (_lock)
        {
            var root = Read();
            if (name.StartsWith("get_", StringComparison.Ordinal))
            {
                var type = targetMethod.ReturnType;
                var node = root[name[4..]];
                return node is null ? (type.IsValueType ? Activator.CreateInstance(type) : null) : node.Deserialize(type);
            }
            if (name.StartsWith("set_", StringComparison.Ordinal))
            {
                root[name[4..]] = JsonSerializer.SerializeToNode(args![0], targetMethod.GetParameters()[0].ParameterType);
                File.WriteAllText(FilePath, root.ToJsonString(WriteOptions));
                return null;
            }
        }
        throw new NotSupportedException($"{name}: only properties are stored");
    }

    private JsonObject Read()
    {
        var text = File.Exists(FilePath) ? File.ReadAllText(FilePath) : "";
        return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text)!.AsObject();
    }
}
