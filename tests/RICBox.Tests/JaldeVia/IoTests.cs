/*
 * ExtractTarGz unpacks a gzip-compressed tar archive into an output folder, keeping the archive's
 * folder layout. EmbeddedResource opens an assembly's embedded resource as a stream, throwing
 * FileNotFoundException for an unknown name. It can also copy the resource into a folder and
 * return the path, skipping the copy when the passed IFileSystem says the target exists.
 * FullFileSystem is a real file system that reports every file as present.
 */
using System.Formats.Tar;
using System.IO.Abstractions;
using System.IO.Compression;
using JaldeVia.Core.IO;
using JaldeVia.Core.Util;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

public class IoTests
{
    // A file system that already holds every file.
    private class FullFileSystem : FileSystem
    {
        /// <summary>
        /// Each read of File builds a new wrapper; only Exists is overridden, so every other file
        /// call still goes to the disk.
        /// </summary>
        public override IFile File => new HeldFiles(this);

        private class HeldFiles(IFileSystem fileSystem) : FileWrapper(fileSystem)
        {
            public override bool Exists(string? path) => true;
        }
    }

    [Fact]
    public void ExtractTarGz_unpacks_files_and_folders_into_a_new_folder()
    {
        using var temp = new TemporaryDirectory();
        var source = Directory.CreateDirectory(Path.Combine(temp.Directory, "src", "pkg")).FullName;
        File.WriteAllText(Path.Combine(source, "a.txt"), "A");
        var tarball = Path.Combine(temp.Directory, "pkg.tar.gz");
        using (var gzip = new GZipStream(File.Create(tarball), CompressionMode.Compress))
            TarFile.CreateFromDirectory(Path.Combine(temp.Directory, "src"), gzip, false);
        var output = Path.Combine(temp.Directory, "out");

        tarball.ExtractTarGz(output);

        Assert.Equal("A", File.ReadAllText(Path.Combine(output, "pkg", "a.txt")));
    }

    [Fact]
    public void ExtractEmbeddedResource_copies_a_resource_once_and_fails_for_a_missing_one()
    {
        using var temp = new TemporaryDirectory();
        var assembly = typeof(IoTests).Assembly;

        var path = EmbeddedResource.ExtractEmbeddedResource("sample.txt", assembly, temp.Directory);
        File.WriteAllText(path, "changed");
        // The second extraction finds the file and leaves the changed text in place.
        EmbeddedResource.ExtractEmbeddedResource("sample.txt", assembly, temp.Directory);

        Assert.Equal(Path.Combine(temp.Directory, "sample.txt"), path);
        Assert.Equal("changed", File.ReadAllText(path));
        Assert.Equal("embedded sample\n", new StreamReader(EmbeddedResource.GetEmbeddedResourceStream("sample.txt", assembly)).ReadToEnd());
        Assert.Throws<FileNotFoundException>(() => EmbeddedResource.GetEmbeddedResourceStream("missing.txt", assembly));
    }

    [Fact]
    public void ExtractEmbeddedResource_skips_a_file_the_given_file_system_holds()
    {
        using var temp = new TemporaryDirectory();

        var path = EmbeddedResource.ExtractEmbeddedResource("sample.txt", typeof(IoTests).Assembly, temp.Directory, new FullFileSystem());

        // The copy was skipped because FullFileSystem reported the file as present, yet the path
        // is still returned.
        Assert.False(File.Exists(path));
    }
}
