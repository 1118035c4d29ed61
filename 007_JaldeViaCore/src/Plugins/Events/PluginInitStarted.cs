using JetBrains.Annotations;

namespace JaldeVia.Core.Plugins.Events;

/// <summary>
/// Notification that a tool has started to initialize and load.
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class PluginInitStarted
{

}
