namespace JaldeVia.Core.Plugins;

/// <summary>
/// Base class for all tool plugins.
/// </summary>
public abstract class ToolPluginBase : PluginBase, IToolPlugin
{

}
