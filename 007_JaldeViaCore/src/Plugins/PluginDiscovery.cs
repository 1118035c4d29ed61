/*
 * Finds plugins by scanning directories for assemblies whose names match the filters and asking
 * IPluginFactoryResolver for the factory types in each. Each factory is instantiated and registers
 * its services before a PluginInfo is recorded. DiscoverPlugins replaces the shared discovered
 * list on each call, and RefreshManifests later re-reads each entry's manifest from its factory.
 */
using Microsoft.Extensions.DependencyInjection;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Abstractions;

namespace JaldeVia.Core.Plugins
{
  public class PluginDiscovery : IPluginDiscovery
  {
    public PluginDiscovery(IPluginFactoryResolver pluginFactoryResolver, IFileSystem fileSystem)
    {
      _pluginFactoryResolver = pluginFactoryResolver;
      _fileSystem = fileSystem;
    }

    public PluginDiscovery()
        : this(new PluginFactoryResolver(), new FileSystem()) { }

    /// <summary>
    /// Names are matched against these patterns in every subfolder of the scanned directory.
    /// </summary>
    internal string[] PluginDllFilters { get; } = new string[] { "RICBox*.dll", "JaldeVia*.dll" };

    /// <summary>
    /// Lazy: nothing is read until enumerated, and a missing directory yields an empty sequence.
    /// </summary>
    internal IEnumerable<string> EnumeratePluginAssemblyFilenames(string directory)
    {
      if (!_fileSystem.Directory.Exists(directory))
        yield break;

      foreach (var filter in PluginDllFilters)
      {
        var dlls = _fileSystem.Directory.EnumerateFiles(directory, filter, SearchOption.AllDirectories);
        foreach (var dll in dlls)
          yield return dll;
      }
    }

    public IReadOnlyList<PluginInfo> DiscoverPlugins(IServiceCollection services, params string[] directories)
    {
      // Results of earlier calls are discarded; the returned list is the same instance exposed by
      // DiscoveredPlugins, so it changes on the next call.
      _discoveredPlugins.Clear();
      
      foreach (var directory in directories)
      {
        var plugins = EnumeratePlugins(services, EnumeratePluginAssemblyFilenames(directory));
        _discoveredPlugins.AddRange(plugins);
      }

      return _discoveredPlugins;
    }

    public void RefreshManifests()
    {
      for (int i = 0; i < _discoveredPlugins.Count; i++)
      {
        var plugin = _discoveredPlugins[i];
        plugin.Manifest = plugin.Factory.Manifest;
        _discoveredPlugins[i] = plugin;
      }
    }

    private IEnumerable<PluginInfo> EnumeratePlugins(IServiceCollection services, IEnumerable<string> assemblyFilenames)
    {
      foreach (var filename in assemblyFilenames)
      {
        var factoryTypes = _pluginFactoryResolver.ResolveFactories(filename);

        foreach (var type in factoryTypes)
        {
          PluginInfo pluginInfo = null;

          try
          {
            // Factory types need a public parameterless constructor; a type that throws here or
            // fails the checks below is logged and skipped without stopping the scan.
            var factory = Activator.CreateInstance(type) as IPluginFactory;

            if (factory == null)
            {
              _logger.Error("Unable to instantiate " + type.FullName);
              continue;
            }

            if (factory.PluginType == null)
            {
              _logger.Error(type.FullName + " PluginType returned null but is required");
              continue;
            }

            if (factory.Manifest == null)
            {
              _logger.Error(type.FullName + " Manifest returned null but is required");
              continue;
            }

            // Services are registered as the sequence is enumerated, before the PluginInfo exists;
            // if Configure throws, the type is logged and skipped.
            factory.Configure(services);
            pluginInfo = new PluginInfo
            {
              Name = factory.Manifest.Name,
              Filename = filename,
              PluginType = factory.PluginType,
              Manifest = factory.Manifest,
              Factory = factory,
            };
          }
          catch (Exception ex)
          {
            _logger.Error(ex);
          }

          // The yield sits outside the try because C# forbids yield return inside a try block that
          // has a catch clause.
          if (pluginInfo != null)
          {
            // FileVersion can be null, in which case only the name is logged.
            _logger.Info("Plugin found: " + pluginInfo.Name + " " + pluginInfo.FileVersion?.ProductVersion);
            yield return pluginInfo;
          }
        }
      }
    }

    public IReadOnlyList<PluginInfo> DiscoveredPlugins => _discoveredPlugins;

    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private readonly IPluginFactoryResolver _pluginFactoryResolver;
    private readonly IFileSystem _fileSystem;
    private List<PluginInfo> _discoveredPlugins = new List<PluginInfo>();
  }
}
