/*
 * Frosting context given to package tasks. It exposes the RICBox data, plugin, tool and Python
 * environment directories through Cake's file system, plus the contents directory of the extracted
 * package.
 */
using System.Diagnostics.CodeAnalysis;
using Cake.Core;
using Cake.Core.IO;
using Cake.Frosting;
using JaldeVia.Core.IO;

namespace RICBox.Updater.Common;


[ExcludeFromCodeCoverage]
public class RICBoxContext : FrostingContext
{
    public const string EntryPointTaskName = "Entry";

    public IDirectory RICBoxDataDirectory => FileSystem.GetDirectory(DefaultPaths.RICBoxDataPath);
    public IDirectory PluginsDirectory => FileSystem.GetDirectory(DefaultPaths.RICBoxProductPluginPath);
    public IDirectory ToolsDirectory => FileSystem.GetDirectory(DefaultPaths.RICBoxToolPluginPath);
    public IDirectory PyenvsDirectory => FileSystem.GetDirectory(DefaultPaths.RICBoxPythonEnvironmentsPath);
    
    /// <summary>
    /// Assigned by RICBoxUpdaterLifetime.Setup, which Cake runs before the tasks that read it.
    /// </summary>
    public DirectoryPath RbpkgContentsDirectory { get; internal set; }
    
    public RICBoxContext(ICakeContext context) : base(context)
    {
    }
}
