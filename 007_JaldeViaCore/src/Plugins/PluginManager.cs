/*
 * Starts and stops plugin instances, giving each one its own dependency injection scope.
 * StartPlugin resolves the plugin type from a fresh scope, initializes it and records the plugin,
 * its PluginInfo and its scope together. StopPlugin disposes the plugin and its scope and removes
 * all three records.
 */
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;

namespace JaldeVia.Core.Plugins
{
  public class PluginManager : IPluginManager
  {
    public PluginManager(IServiceProvider serviceProvider, IFileSystem fileSystem)
    {
      _serviceProvider = serviceProvider;
      _fileSystem = fileSystem;
    }

    /// <summary>
    /// The RICBOX_PYENV environment variable wins over a pyenv command-line argument; with neither,
    /// null is returned and the default path is used.
    /// </summary>
    private string? GetOverriddenPyenv()
    {
      var pyenv = System.Environment.GetEnvironmentVariable(Python.RICBoxPython.RICBOX_PYENV);
      if (!string.IsNullOrWhiteSpace(pyenv))
        return pyenv;
      var dict = Util.CommandLine.GetParsedCommandLineArgs();
#pragma warning disable CS8600 // Converting null literal or possible null value to non-nullable type.
      dict.TryGetValue("pyenv", out pyenv);
      return pyenv;
#pragma warning restore CS8600 // Converting null literal or possible null value to non-nullable type.
    }

    public IPlugin StartPlugin(
      PluginInfo pluginInfo,
      object? args = null,
      IProgress<PluginProgress>? progress = null,
      CancellationToken token = default)
    {
      progress?.Report(new PluginProgress($"Starting {pluginInfo.Name} plugin"));

      IServiceScope scope = null;
      try
      {
        // Only product plugins whose manifest names a Python package get a path, and only args
        // implementing IHavePyenvPath receive it; other args pass through unchanged.
        if (pluginInfo.Manifest.RequiresPython && pluginInfo.IsProductPlugin)
        {
          var overriddenPath = GetOverriddenPyenv();
          var defaultPath = Python.RICBoxPython.GetDefaultPyenvPath(
            pluginInfo.Manifest.Name,
            System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture);
          var pyenvPath = overriddenPath ?? defaultPath;
          if (args is Python.IHavePyenvPath havePyenvPath)
            havePyenvPath.PyenvPath = pyenvPath;
        }

        token.ThrowIfCancellationRequested();
        scope = _serviceProvider.CreateScope();    // one scope per plugin, so plugin services (singletons) do not interfere with each other

        progress?.Report(new PluginProgress("Initializing plugin"));
        var plugin = scope.ServiceProvider.GetRequiredService(pluginInfo.PluginType) as IPlugin;
        plugin.Initialize(args);

        // Records are added only after Initialize succeeds; any failure disposes the scope and
        // rethrows the error wrapped in PluginLoadException.
        _plugins.Add(plugin);
        _pluginInfos.Add(pluginInfo);
        _serviceScopes.Add(plugin, scope);
        return plugin;
      }
      catch (Exception ex)
      {
        var pluginEx = new PluginLoadException("Error starting plugin", ex);
        _logger.Error(pluginEx);
        scope?.Dispose();
        throw pluginEx;
      }
    }

    public void StopPlugin(IPlugin plugin)
    {
      // Matches by the plugin's runtime type, so the first record of that type is removed; a
      // plugin not started here is left untouched.
      var pluginInfo = _pluginInfos.FirstOrDefault(x => x.PluginType == plugin.GetType());
      if (pluginInfo == null)
        return;

      (plugin as IDisposable)?.Dispose();
      _serviceScopes.Remove(plugin, out var scope);
      scope.Dispose();
      // Forces a blocking, compacting collection of all generations and waits for finalizers, so
      // every stop pays for a full garbage collection.
      GC.Collect(2, GCCollectionMode.Forced, true, true);
      GC.WaitForPendingFinalizers();
      _plugins.Remove(plugin);
      _pluginInfos.Remove(pluginInfo);
    }

    public void StopAllPlugins()
    {
      // Iterates a copy because StopPlugin removes entries from the underlying list.
      foreach (var plugin in Plugins.ToList())
        StopPlugin(plugin);
    }

    internal IServiceProvider? GetPluginServiceProvider(IPlugin plugin)
    {
      // Null for a plugin this manager did not start or has already stopped.
      if (_serviceScopes.TryGetValue(plugin, out var scope))
        return scope.ServiceProvider;
      return null;
    }

    public IReadOnlyList<IPlugin> Plugins => _plugins;

    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly IServiceProvider _serviceProvider;
    private readonly IFileSystem _fileSystem;
    private readonly List<IPlugin> _plugins = new List<IPlugin>();
    private readonly List<PluginInfo> _pluginInfos = new List<PluginInfo>();
    private readonly Dictionary<IPlugin, IServiceScope> _serviceScopes = new Dictionary<IPlugin, IServiceScope>();
  }
}
