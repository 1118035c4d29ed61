using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using McMaster.NETCore.Plugins;
using Microsoft.Extensions.DependencyInjection;
using NLog;

namespace JaldeVia.Core.Plugins
{
  /// <summary>
  /// Base for plugin manifests; the loader reads the Name as the plugin's display name.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public abstract class Manifest
  {
    /// <summary>
    /// If this value is greater than the actual version of RICBox,
    /// the plugin will not be loaded.
    /// </summary>
    public Version MinimumRICBoxVersion { get; set; }
    /// <summary>
    /// Short description suitable for listing the plugin
    /// </summary>
    public string Name { get; set; }
    /// <summary>
    /// Slightly more detailed description if desired
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// If this is specificed, it is the python package that the plugin will load
    /// </summary>
    public string PythonPackage { get; set; }
    /// <summary>
    /// Could be used in place of knowing if the PythonPackage is defined
    /// </summary>
    public bool RequiresPython => PythonPackage != null;
  }
}
