using JetBrains.Annotations;

namespace JaldeVia.Core.Plugins.Events;

/// <summary>
/// Notification that a plugin context is unloading to free resources while still enabled. Use this to cleanup
/// subscriptions before the context is actually unloaded in PluginUnload.
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class PluginUnloading<TContext, TPlugin> where TContext : PluginContext<TPlugin> where TPlugin : IPlugin
{
    /// <summary>
    /// The unloading tool context.
    /// </summary>
    public TContext Context { get; init; }
}
