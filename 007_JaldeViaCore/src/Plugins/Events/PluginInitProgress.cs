/*
 * Event holding one optional progress message, set only at initialization.
 */
using JetBrains.Annotations;

namespace JaldeVia.Core.Plugins.Events;

[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class PluginInitProgress
{
    public string? Message { get; init; }
}
