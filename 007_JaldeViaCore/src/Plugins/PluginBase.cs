namespace JaldeVia.Core.Plugins;

/// <summary>
/// Base class for plug-ins; disposing it once runs <see cref="OnDispose"/>.
/// </summary>
public abstract class PluginBase : IPlugin, IDisposable
{
    private bool _disposed;

    public virtual void Initialize(object? args = null)
    {
    }

    public abstract object? Get(string name);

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
