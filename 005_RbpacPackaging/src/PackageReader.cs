using System.IO.Abstractions;
using System.IO.Compression;

namespace Rbpac.Packaging;

/// <summary>
/// Reads the spec and readme entries that PackageWriter puts at the root of the archive. The
/// entries are returned as seekable copies, since RbspecSerializer rewinds the stream it reads.
/// </summary>
public class PackageReader : IPackageReader
{
    public Task<Stream?> GetRbspecStreamAsync(Stream stream, CancellationToken token)
    {
        return GetEntryStreamAsync(stream, name => !name.Contains('/') && name.EndsWith(Rbspec.SpecFileExtension), token);
    }

    public Task<Stream?> GetReadmeStreamAsync(Stream stream, CancellationToken token)
    {
        return GetEntryStreamAsync(stream, name => name == Rbspec.ReadmeFilename, token);
    }

    /// <summary>
    /// Throws RbpkgException when the package holds no spec.
    /// </summary>
    public async Task<Rbspec> GetRbspecAsync(string rbpkgPath, CancellationToken token, IFileSystem? fileSystem = null)
    {
        fileSystem ??= new FileSystem();
        await using var packageStream = fileSystem.FileStream.Create(rbpkgPath, FileMode.Open, FileAccess.Read);
        await using var specStream = await GetRbspecStreamAsync(packageStream, token)
                                     ?? throw new RbpkgException($"No rbspec found in {rbpkgPath}");
        return await new RbspecSerializer(fileSystem).ReadAsync(specStream);
    }

    private static async Task<Stream?> GetEntryStreamAsync(Stream stream, Func<string, bool> match, CancellationToken token)
    {
        using var archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true);
        var entry = archive.Entries.FirstOrDefault(e => match(e.FullName));
        if (entry == null) {
            return null;
        }

        var copy = new MemoryStream();
        await using (var entryStream = entry.Open()) {
            await entryStream.CopyToAsync(copy, token);
        }
        copy.Position = 0;
        return copy;
    }
}
