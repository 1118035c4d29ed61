/*
 * Packs folders into packages and reads them back through PackageReader and the zip archive
 * itself, checking the spec, the readme, the file contents, the refusal of content that changed
 * after hashing, and the results for a missing readme and for input that is no package. xUnit
 * creates a new instance for each test, so each test gets its own temporary folder, and Dispose
 * deletes that folder recursively.
 */
using Xunit;
using System.IO.Compression;
using Rbpac.Packaging;

namespace RICBox.Tests.Rbpac;

public class PackagingTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("rbpac-pack").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public async Task PackedFolder_ReadsBackSpecReadmeAndContents()
    {
        var path = await TestPackages.PackAsync(_dir, "tools", "1.2.0", "# Tools");

        var spec = await new PackageReader().GetRbspecAsync(path, default);
        Assert.Equal("tools", spec.Metadata.Id);
        Assert.Equal("1.2.0", spec.Metadata.Version.ToString());
        // Content filenames are relative paths that use the platform separator for subfolders;
        // they are sorted first because the test does not depend on their order.
        Assert.Equal(["a.txt", Path.Combine("sub", "b.txt")], spec.Contents.Select(c => c.Filename).Order());

        await using var package = File.OpenRead(path);
        using var readme = new StreamReader((await new PackageReader().GetReadmeStreamAsync(package, default))!);
        Assert.Equal("# Tools", await readme.ReadToEndAsync());

        using var zip = ZipFile.OpenRead(path);
        // The entry name joins "contents/" with a path built by Path.Combine, so it uses the
        // platform separator; "b 1.2.0" is the text that the pack helper wrote for that version.
        using var b = new StreamReader(zip.GetEntry("contents/" + Path.Combine("sub", "b.txt"))!.Open());
        Assert.Equal("b 1.2.0", await b.ReadToEndAsync());
    }

    [Fact]
    public async Task Pack_FileChangedAfterItWasHashed_IsRefused()
    {
        var content = Directory.CreateDirectory(Path.Combine(_dir, "content")).FullName;
        await File.WriteAllTextAsync(Path.Combine(content, "a.txt"), "a");
        var spec = new Rbspec { Metadata = { Id = "tools" } };
        // AddContentsAsync records the hash of a.txt as "a"; the file is then rewritten, so when
        // CreateAsync hashes it again the hashes differ and packing is refused.
        await spec.AddContentsAsync(content);
        await File.WriteAllTextAsync(Path.Combine(content, "a.txt"), "changed");

        var ex = await Assert.ThrowsAsync<RbpkgException>(() => new PackageWriter().CreateAsync(spec, content, new MemoryStream()));
        Assert.StartsWith("Hash failure", ex.Message);
    }

    [Fact]
    public async Task Reader_PackageWithoutReadme_GivesNull_AndNonPackageThrows()
    {
        var path = await TestPackages.PackAsync(_dir, "tools");
        await using var package = File.OpenRead(path);
        // The package was packed without readme text, so reading its readme gives null instead of
        // throwing.
        Assert.Null(await new PackageReader().GetReadmeStreamAsync(package, default));

        // Bytes that are not a zip archive make the reader throw InvalidDataException.
        await Assert.ThrowsAsync<InvalidDataException>(() =>
            new PackageReader().GetReadmeStreamAsync(new MemoryStream("no zip"u8.ToArray()), default));
    }
}
