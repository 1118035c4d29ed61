namespace JaldeVia.Core.Plugins.Events;

/// <summary>
/// Event to request diagram XML for a specified context id.
/// </summary>
/// <param name="name">The context id to find diagram XML for.</param>
/// <param name="callback">The action to publish diagram XML with.</param>
public class DiagramXmlRequest(string name, Action<string> callback)
{
    /// <summary>
    /// The name of the context to get diagram XML for.
    /// </summary>
    public string Name { get; init; } = name;

    /// <summary>
    /// The callback that will be invoked with the diagram XML once read.
    /// </summary>
    public Action<string> Callback { get; init; } = callback;
}
