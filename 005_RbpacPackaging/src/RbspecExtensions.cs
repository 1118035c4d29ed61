/*
 * Adds each file under a content directory, recursively, to a spec's Contents with its path
 * relative to that directory and its hash; a null file system falls back to the real one.
 */
using System.IO.Abstractions;

namespace Rbpac.Packaging;

public static class RbspecExtensions
{
    public static async Task AddContentsAsync(this Rbspec spec, string contentPath, IFileSystem? fs = null)
    {
        fs ??= new FileSystem();
        
        contentPath = fs.Path.GetFullPath(contentPath);

        if (!fs.Directory.Exists(contentPath)) {
            throw new DirectoryNotFoundException("content path " + contentPath + " not found");
        }

        var files = fs.Directory.EnumerateFiles(
            contentPath, 
            searchPattern: "*", 
            SearchOption.AllDirectories);
        
        foreach (var file in files) {
            await using var fileStream = fs.FileStream.Create(file, FileMode.Open, FileAccess.Read);
            var hash = await HashUtil.HashAsync(fileStream);
            var relativeFilename = fs.Path.GetRelativePath(contentPath, file);
            // Entries are appended without clearing or de-duplicating, e.g. /pkg/content/bin/a.dll
            // is added as bin/a.dll.
            spec.Contents.Add(new Rbspec.File(relativeFilename, hash));
        }
    }
}
