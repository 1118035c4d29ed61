/*
 * Base Stylet bootstrapper for RICBox applications. It runs plugin discovery over the plugin
 * folders, registers shell, file system, process, dispatcher and dialog services, and registers
 * screens, user controls and windows found in the assemblies a subclass supplies. After the
 * container is built it sets the global event aggregator and resolves IUiServices.
 */
using Microsoft.Extensions.DependencyInjection;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.IO;
using JaldeVia.Core.Plugins;
using JaldeVia.UI.WPF.Common;
using System.IO.Abstractions;
using System.Reflection;
using JaldeVia.UI.WPF.Common.Extensions;
using RICBox.UI.WPF.Core.Services;

namespace RICBox.UI.WPF.Core;

public abstract class RICBoxBootstrapper<TRootViewModel> : StyletBootstrapper<TRootViewModel> where TRootViewModel : class
{

	protected virtual IEnumerable<Assembly> GetUiAssemblies()
	{
		// Returning nothing means no screens, controls or windows are registered; subclasses
		// override this to add their UI.
		return [];
	}

	protected virtual IEnumerable<string> GetPluginPaths()
	{
		// Product and tool plugin folders are searched by default; overriding replaces both.
		yield return DefaultPaths.RICBoxProductPluginPath;
		yield return DefaultPaths.RICBoxToolPluginPath;
	}

	protected override void ConfigureIoC(IServiceCollection services)
	{
		// Plugin discovery and management
		var pluginDiscovery = new PluginDiscovery();
		// Discovery runs while services are being registered, and this same instance is then
		// registered as IPluginDiscovery so later consumers see its results.
		pluginDiscovery.DiscoverPlugins(services, GetPluginPaths().ToArray());

		services.AddTransient<IExecuteShellCommand, ShellCommandExecutor>();
		services.AddSingleton<IFileSystem, FileSystem>();
		services.AddSingleton<IPluginDiscovery>(pluginDiscovery);
		services.AddSingleton<IPluginManager, PluginManager>();
		services.AddSingleton<IPluginService, PluginService>();
		services.AddTransient<IProcessManager, ProcessManager>();

		services.AddSingleton<IDispatcher, StyletDispatcherAdapter>();
		services.AddSingleton<IMessageBoxService, StyletDialogService>();
		services.AddSingleton<IIODialogService, IODialogService>();
		services.AddSingleton<IUiServices, JaldeVia.Core.UiServices>();
		
		// Add in styletscreens
		var uiAssemblies = GetUiAssemblies().ToArray();
		services.AddStyletScreens(uiAssemblies);
		services.AddUserControls(uiAssemblies);
		services.AddWindows(uiAssemblies);
	}

	protected override void Configure()
	{
		base.Configure();

		// Throws if no IEventAgg has been registered.
		EventAgg.Current = ServiceProvider.GetRequiredService<IEventAgg>();

		// Initialize all required services
		ServiceProvider.GetRequiredService<IUiServices>();
	}
}
