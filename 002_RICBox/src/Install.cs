/*
 * Cake Frosting task that copies every file found recursively under the context's
 * RbpkgContentsDirectory into %localappdata%/Programs/RICBox, keeping the folder structure. When
 * that folder does not exist it throws rather than creating it.
 */
using System;
using System.IO;
using System.Linq;
using Cake.Common.IO;
using Cake.Core.IO;
using Cake.Frosting;
using RICBox.Updater.Common;

namespace RICBox
{
    public class Install : RbpacTask
    {
        public override void Run(RICBoxContext context)
        {
            // The path is expanded per user, so each Windows account installs into its own local
            // AppData folder.
            var installLocation = Environment.ExpandEnvironmentVariables(@"%localappdata%/Programs/RICBox");
            var applicationDir = context.FileSystem.GetDirectory(installLocation);
            if (applicationDir is not null && applicationDir.Exists)
            {
                var rbpkgFile = context.FileSystem
                                       .GetDirectory(context.RbpkgContentsDirectory)
                                       .GetFiles("*", SearchScope.Recursive);

                var rbpkgContents = rbpkgFile.Select(file => file.Path);

                context.CopyFiles(rbpkgContents, applicationDir.Path, true);
            }
            else
            {
                throw new DirectoryNotFoundException(installLocation);
            }
        }
    }
}
