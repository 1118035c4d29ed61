/*
 * Declares how the UI loads product plugins, from a config or from a settings file, and tool
 * plugins from a manifest; each load returns the context that UnloadPlugin later takes to unload
 * that plugin.
 */
using JaldeVia.Core.Plugins;
using RICBox.UI.WPF.Core.Plugins;

namespace RICBox.UI.WPF.Core.Services;

/// <summary>
/// Loads product and tool plugins into the UI and unloads them.
/// </summary>
public interface IPluginService
{
	ProductPluginContext LoadProductPlugin(ProductPluginConfig config);

	ProductPluginContext LoadProductPluginFromSettings(string settingsFilename);

	ProductPluginContext LoadProductPluginFromSettings(string settingsFilename, string partNumberOverride, string hardwareRevisionOverride);

	ToolPluginContext LoadToolPlugin(ToolManifest manifest);

	bool CanSettingsFileBeLoadedInThisContext(string filename, ProductPluginContext ctx);

	void UnloadPlugin(ProductPluginContext ctx);

	void UnloadPlugin(ToolPluginContext ctx);
}
