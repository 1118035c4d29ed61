using Microsoft.Extensions.DependencyInjection;

namespace JaldeVia.Core.Plugins;

/// <summary>
/// Found by <see cref="PluginDiscovery"/> in a plug-in assembly: describes the plug-in and registers its services.
/// </summary>
public interface IPluginFactory
{
    /// <summary>
    /// The service type that <see cref="PluginManager"/> resolves to start the plug-in.
    /// </summary>
    Type PluginType { get; }

    Manifest Manifest { get; }

    void Configure(IServiceCollection services);
}

public interface IPluginFactoryResolver
{
    IEnumerable<Type> ResolveFactories(string assemblyFilename);
}

public interface IPluginDiscovery
{
    IReadOnlyList<PluginInfo> DiscoveredPlugins { get; }

    void RefreshManifests();
}

public interface IPluginManager
{
    IPlugin StartPlugin(PluginInfo pluginInfo, object? args = null, IProgress<PluginProgress>? progress = null, CancellationToken token = default);

    void StopPlugin(IPlugin plugin);
}

public class PluginLoadException : Exception
{
    public PluginLoadException(string message) : base(message)
    {
    }

    public PluginLoadException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

/// <summary>
/// Orders hardware revisions naturally, so "R2" comes before "R10".
/// </summary>
public class HardwareRevisionComparer : Text.NaturalStringComparer
{
}
