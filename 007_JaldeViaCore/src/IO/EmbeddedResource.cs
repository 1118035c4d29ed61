/*
 * Locates a resource embedded in an assembly by partial name and copies it to disk once, returning
 * the on-disk path. Extraction reads through the same lookup and writes through an injectable file
 * system, which defaults to the real disk.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;

namespace JaldeVia.Core.IO
{
    [ExcludeFromCodeCoverage]
    public static class EmbeddedResource
    {
        public static Stream GetEmbeddedResourceStream(string resourceName, Assembly assembly)
        {
            // Takes the first manifest name that contains resourceName, so "config.json" finds
            // "MyApp.Resources.config.json".
            string matchingName = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Contains(resourceName));

            if (matchingName == null)
            {
                throw new FileNotFoundException($"Embedded resource not found: {resourceName}", resourceName);
            }

            return assembly.GetManifestResourceStream(matchingName);
        }

        public static string ExtractEmbeddedResource(string resourceName, Assembly assembly, string outputDirectory,
            IFileSystem fileSystem = null)
        {
            fileSystem ??= new FileSystem();

            string outputPath = Path.Combine(outputDirectory, resourceName);

            // An existing file is left untouched, and its path is returned without reading the
            // resource.
            if (!fileSystem.File.Exists(outputPath))
            {
                using (var stream = GetEmbeddedResourceStream(resourceName, assembly))
                {
                    // Creates the parent folder first, so writing to a nested output path does not
                    // fail on a missing directory.
                    fileSystem.Directory.CreateDirectory(Path.GetDirectoryName(outputPath));
                    using (Stream outFile = fileSystem.FileStream.Create(outputPath, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        stream.CopyTo(outFile);
                    }
                }
            }

            return outputPath;
        }
    }
}
