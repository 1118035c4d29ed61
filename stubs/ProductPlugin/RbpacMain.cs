// Stand-in plug-in's package entry: the updater runs RbpacMain when it installs the plug-in as an .rbpkg.
using Cake.Common.IO;
using Cake.Core.IO;
using Cake.Frosting;
using RICBox.Updater.Common;

namespace RICBox.ProductPlugin;

[IsDependentOn(typeof(Install))]
public sealed class RbpacMain : RbpacTask
{
}

/// <summary>
/// Copies the package contents into the plug-ins folder, under plugins/RICBox.ProductPlugin.
/// </summary>
public class Install : RbpacTask
{
    public override void Run(RICBoxContext context)
    {
        var target = context.PluginsDirectory.Path.Combine(typeof(Install).Assembly.GetName().Name);
        context.EnsureDirectoryExists(target);
        var files = context.FileSystem.GetDirectory(context.RbpkgContentsDirectory).GetFiles("*", SearchScope.Recursive);
        context.CopyFiles(files.Select(file => file.Path), target, true);
    }
}
