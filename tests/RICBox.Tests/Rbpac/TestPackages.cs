/*
 * Builds a small real package on disk for tests. It writes two text files under
 * dir/<id>-<version>/content, describes them in an Rbspec, and has PackageWriter write the package
 * into the out folder beside them.
 */
using Rbpac.Packaging;
using Semver;

namespace RICBox.Tests.Rbpac;

internal static class TestPackages
{
    /// <summary>
    /// Packs a content folder of two files (one in a subfolder) with PackageWriter; returns the
    /// package's path, dir/&lt;id&gt;-&lt;version&gt;/out/&lt;id&gt;.rbpkg.
    /// </summary>
    public static async Task<string> PackAsync(string dir, string id, string version = "1.0.0", string? readme = null)
    {
        var root = Path.Combine(dir, $"{id}-{version}");
        var content = Path.Combine(root, "content");
        Directory.CreateDirectory(Path.Combine(content, "sub"));
        await File.WriteAllTextAsync(Path.Combine(content, "a.txt"), "a " + id);
        await File.WriteAllTextAsync(Path.Combine(content, "sub", "b.txt"), "b " + version);

        // Strict parsing rejects a short version such as "1.0" instead of padding it, so callers
        // must pass all three parts.
        var spec = new Rbspec { Metadata = { Id = id, Version = SemVersion.Parse(version, SemVersionStyles.Strict), Title = id + " title" } };
        // The spec lists the content files before the writer packs that same folder.
        await spec.AddContentsAsync(content);
        await new PackageWriter().CreateAsync(spec, content, Path.Combine(root, "out"), readme);
        return Path.Combine(root, "out", spec.GetRbpkgFilename());
    }
}
