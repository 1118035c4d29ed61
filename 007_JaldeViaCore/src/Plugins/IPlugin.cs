namespace JaldeVia.Core.Plugins;

/// <summary>
/// A plug-in started by <see cref="IPluginManager"/>. The host asks it for its parts by name through <see cref="Get"/>.
/// </summary>
public interface IPlugin
{
    void Initialize(object? args = null);

    /// <summary>
    /// The part the plug-in offers under <paramref name="name"/>, or null when it has none.
    /// </summary>
    object? Get(string name);
}

public interface IProductPlugin : IPlugin
{
}

public interface IToolPlugin : IPlugin
{
}
