using JetBrains.Annotations;

namespace JaldeVia.Core.Plugins.Events;

/// <summary>
/// Event to request closing a tool. Shells have no knowledge of the types, so the tool instance is used to find
/// everything to close.
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public class CloseTool
{
    /// <summary>
    /// The tool instance to close.
    /// </summary>
    public IToolPlugin Instance { get; init; }
}
