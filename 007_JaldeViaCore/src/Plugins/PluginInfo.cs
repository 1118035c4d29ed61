/*
 * Describes one discovered plugin: its source file, plugin type, manifest and factory, with
 * derived checks for the plugin's kind and file version.
 */
using System;
using System.Diagnostics;
using System.IO.Abstractions;

namespace JaldeVia.Core.Plugins
{
  public class PluginInfo
  {
    public PluginInfo(IFileSystem fileSystem) => _fileSystem = fileSystem;

    public PluginInfo() : this(new FileSystem())
    {
    }

    public string Name { get; init; }
    public string Filename { get; init; }
    public Type PluginType { get; init; }
    public Manifest Manifest { get; set; }
    public IPluginFactory Factory { get; init; }
    /// <summary>
    /// Reads version info from disk on every access, and only for IPlugin types whose file exists.
    /// </summary>
    public FileVersionInfo? FileVersion => PluginType.IsAssignableTo(typeof(IPlugin)) && _fileSystem.File.Exists(Filename) ? FileVersionInfo.GetVersionInfo(Filename) : null;
    /// <summary>
    /// A null PluginType counts as neither kind.
    /// </summary>
    public bool IsProductPlugin => PluginType?.IsAssignableTo(typeof(IProductPlugin)) ?? false;
    public bool IsToolPlugin => PluginType?.IsAssignableTo(typeof(IToolPlugin)) ?? false;

    private readonly IFileSystem _fileSystem;
  }
}
