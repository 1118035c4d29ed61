namespace JaldeVia.Core.Plugins;

/// <summary>
/// Host-side wrapper of a running plug-in instance; disposing it once runs <see cref="OnDispose"/>.
/// </summary>
public abstract class PluginContext<TPlugin> : NotifiableObject, IDisposable where TPlugin : IPlugin
{
    private bool _disposed;

    protected PluginContext(TPlugin instance) => Instance = instance;

    public TPlugin Instance { get; }

    protected virtual void OnDispose()
    {
    }

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        OnDispose();
        GC.SuppressFinalize(this);
    }
}
