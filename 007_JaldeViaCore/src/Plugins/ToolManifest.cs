using System.Diagnostics.CodeAnalysis;

namespace JaldeVia.Core.Plugins;

/// <summary>
/// Manifest that defines a tool plugin, including where it can be loaded from and how the shell should interpret
/// information from the tool it loads.
/// </summary>
[ExcludeFromCodeCoverage]
public class ToolManifest : Manifest
{
    /// <summary>
    /// The full path to the extracted plugin directory. If not populated in the manifest file, it is populated during
    /// extraction.
    /// </summary>
    public string AssemblyDirectory { get; set; }

    /// <summary>
    /// The name of the entry extracted assembly for the plugin.
    /// </summary>
    public string AssemblyName { get; set; }
}
