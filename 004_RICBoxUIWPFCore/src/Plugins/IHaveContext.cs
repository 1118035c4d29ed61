namespace RICBox.UI.WPF.Core.Plugins;

/// <summary>
/// A screen that gives its children a plugin context; children find it through their Parent.
/// </summary>
public interface IHaveContext<out TContext>
{
	TContext Context { get; }
}

public interface IHaveProductContext : IHaveContext<ProductPluginContext>
{
}

/// <summary>
/// A screen whose product context is set by whoever shows it.
/// </summary>
public interface IRequireProductContext : IHaveProductContext
{
	new ProductPluginContext Context { get; set; }
}

/// <summary>
/// A screen whose tool context is set by whoever shows it.
/// </summary>
public interface IRequireToolContext : IHaveContext<ToolPluginContext>
{
	new ToolPluginContext Context { get; set; }
}
