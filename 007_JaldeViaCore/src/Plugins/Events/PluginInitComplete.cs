using JetBrains.Annotations;

namespace JaldeVia.Core.Plugins.Events;

/// <summary>
/// Notification that a tool has been initialized and loaded.
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class PluginInitComplete
{
    /// <summary>
    /// Flag indicating the tool was successfully loaded.
    /// </summary>
    public bool Success { get; init; }

    /// <summary>
    /// If the initialization failed, this exception is set.
    /// </summary>
    public Exception? Exception { get; init; }
}
