/*
 * Builds an .rbpkg zip archive from an Rbspec and a content directory, with all file access going
 * through the injected IFileSystem. The CreateAsync overloads chain: the file-based one reads the
 * spec through RbspecSerializer and any readme text, the next creates the output directory and a
 * file named from the package Id, and the stream-based one does the work. It first checks that
 * each listed file resolves inside the content directory and matches its recorded hash, then
 * writes the spec entry, each file under contents/, and a readme entry when the readme is
 * non-empty.
 */
using System.IO.Abstractions;
using System.IO.Compression;
using System.Text;

namespace Rbpac.Packaging;

public class PackageWriter : IPackageWriter
{
    public PackageWriter(IFileSystem fileSystem)
    {
        _fs = fileSystem;
    }

    public PackageWriter() : this(new FileSystem()) { }

    public async Task CreateAsync(string rbspecFilename, string contentPath, string outputPath, string? readmeFilename = null)
    {
        // Paths are made absolute up front, so relative arguments resolve against the same current
        // directory in every later check.
        rbspecFilename = _fs.Path.GetFullPath(rbspecFilename);
        contentPath = _fs.Path.GetFullPath(contentPath);
        outputPath = _fs.Path.GetFullPath(outputPath);
        readmeFilename = readmeFilename != null ? _fs.Path.GetFullPath(readmeFilename) : readmeFilename;

        if (!_fs.File.Exists(rbspecFilename)) {
            throw new FileNotFoundException("rbspec file not found", rbspecFilename);
        }

        if (!_fs.Directory.Exists(contentPath)) {
            throw new DirectoryNotFoundException("content path not found");
        }

        string? readmeContent = null;
        if (_fs.File.Exists(readmeFilename))
        {
            readmeContent = await _fs.File.ReadAllTextAsync(readmeFilename);
        }
        
        var rbspecSerializer = new RbspecSerializer(_fs);
        var spec = await rbspecSerializer.ReadAsync(rbspecFilename);
        
        await CreateAsync(spec, contentPath, outputPath, readmeContent);
    }

    public async Task CreateAsync(Rbspec spec, string contentPath, string outputPath, string? readmeContent = null)
    {
        contentPath = _fs.Path.GetFullPath(contentPath);
        outputPath = _fs.Path.GetFullPath(outputPath);

        if (!_fs.Directory.Exists(contentPath)) {
            throw new DirectoryNotFoundException("content path not found");
        }
        
        _fs.Directory.CreateDirectory(outputPath);
        
        // The archive is named from the package Id, e.g. Id "foo" gives outputPath/foo.rbpkg; an
        // empty Id throws before the file is created.
        var outputFilename = _fs.Path.Combine(outputPath, spec.GetRbpkgFilename());
        // FileMode.Create overwrites an existing package of the same name; this overload owns the
        // stream and disposes it only after the inner call has finalized the archive.
        await using var outputFileStream = _fs.FileStream.Create(outputFilename, FileMode.Create, FileAccess.ReadWrite);
        // A null readme becomes an empty stream, which WriteReadme skips, so no readme entry is
        // written for it.
        await using var readmeStream = new MemoryStream(Encoding.UTF8.GetBytes(readmeContent ?? string.Empty)); // Convert string to stream
        await CreateAsync(spec, contentPath, outputFileStream, readmeStream);
    }
    
    public async Task CreateAsync(Rbspec spec, string contentPath, Stream outputStream, Stream? readmeStream = null)
    {
        contentPath = _fs.Path.GetFullPath(contentPath);
        
        if (!_fs.Directory.Exists(contentPath)) {
            throw new DirectoryNotFoundException("content path not found");
        }
        
        // Every path is resolved and hashed before the archive is opened, so a missing, escaping
        // or altered file throws before any entry is written.
        var filePaths = new List<string>(spec.Contents.Count);
        foreach (var fileSpec in spec.Contents) {
            var fullFilename = await GetFullPathAndVerifyHashAsync(contentPath, fileSpec);
            filePaths.Add(fullFilename);
        }
        
        // Write Zip
        
        using var archive = new ZipArchive(outputStream, ZipArchiveMode.Create, leaveOpen: true);
        
        // The archive is disposed when this method returns, which writes the zip central
        // directory, while leaveOpen keeps the caller's outputStream open; entries go in the order
        // spec, contents, readme.
        await WritePackageMetadata(archive, spec);
        // filePaths was filled in Contents order, so Zip pairs each relative Filename with its own
        // verified absolute path.
        await WritePackageContents(archive, spec.Contents.Select(x => x.Filename).Zip(filePaths));
        if (readmeStream != null) {
            await WriteReadme(archive, readmeStream);
        }
    }

    private async Task<string> GetFullPathAndVerifyHashAsync(string contentPath, Rbspec.File fileSpec)
    {
        // Resolves Filename against contentPath and collapses .. segments, so a name like
        // ../secret.txt lands outside the root and is caught below; an absolute Filename is kept
        // as given.
        var fullFilename = _fs.Path.GetFullPath(fileSpec.Filename, contentPath);

        // Verify the the file being opened is wholly contained within the contentPath, by design
        // files outside of the content path must be disallowed.

        var contentRoot = contentPath.EndsWith(_fs.Path.DirectorySeparatorChar)
            ? contentPath
            : contentPath + _fs.Path.DirectorySeparatorChar;

        // The root carries a trailing separator so a sibling folder sharing the prefix fails: with
        // root /pkg/content/, /pkg/content2/a.txt is rejected while /pkg/content/bin/a.txt passes;
        // the comparison is ordinal and case-sensitive.
        if (!fullFilename.StartsWith(contentRoot, StringComparison.Ordinal)) {
            throw new RbpkgException($"Illegal access to file ({fullFilename}) outside of the content path ({contentPath}). " +
                                     $"All package contents must be contained within the content path.");
        }

        // Verify the hash

        await using var fileStream = _fs.FileStream.Create(fullFilename, FileMode.Open, FileAccess.Read);
        var hash = await HashUtil.HashAsync(fileStream);

        // Comparison ignores case, so the spec's hash may differ from the computed one in letter
        // case only.
        if (!fileSpec.Hash.Equals(hash, StringComparison.OrdinalIgnoreCase)) {
            throw new RbpkgException($"Hash failure. Expected ({fileSpec.Filename}) to have a hash of {fileSpec.Hash} " +
                                     $"but the actual hash is {hash}.");
        }

        return fullFilename;
    }
    
    private static async Task WritePackageMetadata(ZipArchive archive, Rbspec spec)
    {
        // The spec entry sits at the archive root, named Id plus .rbspec, e.g. foo.rbspec.
        var metadataEntry = archive.CreateEntry(spec.Metadata.Id + Rbspec.SpecFileExtension);
        await using var entryStream = metadataEntry.Open();
        var serializer = new RbspecSerializer();
        await serializer.WriteAsync(spec, entryStream);
    }

    private async Task WritePackageContents(
        ZipArchive archive,
        IEnumerable<(string Filename, string FullFilename)> contents)
    {
        foreach (var (filename, fullFilename) in contents)
        {
            // Content entries keep their spec-relative path under a contents/ prefix, e.g.
            // bin/a.dll becomes contents/bin/a.dll; each entry stream is closed at the end of its
            // pass before the next entry is created.
            var contentEntry = archive.CreateEntry("contents/" + filename);
            await using var entryStream = contentEntry.Open();
            await using var fileStream = _fs.FileStream.Create(fullFilename, FileMode.Open, FileAccess.Read);
            await fileStream.CopyToAsync(entryStream);
        }
    }
    
    private async Task WriteReadme(ZipArchive archive, Stream readmeStream)
    {
        // Only add readme if not an empty file
        if (readmeStream.Length == 0) {
            // A zero-length readme, including the empty stream built from a null readme, adds no
            // readme.md entry.
            return;
        }
        
        var readmeEntry = archive.CreateEntry(Rbspec.ReadmeFilename);
        await using var entryStream = readmeEntry.Open();
        // Copying starts at the stream's current position, so the readme is copied from wherever
        // the caller left it.
        await readmeStream.CopyToAsync(entryStream);
    }

    private readonly IFileSystem _fs;
}
