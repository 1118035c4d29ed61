/*
 * Keeps installed product keys as GUIDs, one per line, in a text file under the user profile,
 * reached through a replaceable file system. Reading drops lines that do not parse, and installing
 * merges the new keys into the existing ones and rewrites the whole file.
 */
using System.IO.Abstractions;
using JaldeVia.Core.Util;

namespace RICBox.Core;

/// <inheritdoc cref="IProductKeys"/>
public class ProductKeys : IProductKeys
{
    private readonly IFileSystem _fileSystem;
    public static string ProductKeysDirectory => Path.Join(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".renesas", "ricbox");
    public static string ProductKeysPath => Path.Join(ProductKeysDirectory, "guids.txt");

    /// <summary>
    /// Creates a ProductKeys instance with the given <see cref="IFileSystem"/> implementation.
    /// </summary>
    public ProductKeys(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Creates a ProductKeys instance with the default <see cref="IFileSystem"/> implementation.
    /// </summary>
    public ProductKeys() : this(new FileSystem()) { }

    /// <inheritdoc />
    public List<Guid> GetInstalledKeys()
    {
        // A missing file counts as no keys, so HasKey is false until the first install creates it.
        if (!_fileSystem.File.Exists(ProductKeysPath))
            return new List<Guid>();

        // Lines are trimmed before parsing; blank or malformed lines are skipped silently.
        return _fileSystem.File.ReadAllLines(ProductKeysPath)
            .Select(x => Guid.TryParse(x.Trim(), out var result) ? result : (Guid?)null)
            .Where(x => x.HasValue)
            .Select(x => x.Value)
            .ToList();
    }

    /// <inheritdoc />
    public bool HasKey(Guid key)
        => GetInstalledKeys().Contains(key);

    /// <inheritdoc />
    public bool HasKey(string key)
        => Guid.TryParse(key, out var result) && HasKey(result);

    /// <inheritdoc />
    public void InstallKeys(params Guid[] guids)
    {
        if (guids.Length == 0)
            return;

        // Existing keys come first and Distinct removes repeats, so installing A over a file
        // holding A and B writes A, B unchanged.
        var keyStrings = GetInstalledKeys().Concat(guids).Distinct().Select(x=>x.ToString());

        // The directory is created first so that writing works on a profile without it.
        _fileSystem.Directory.CreateDirectory(ProductKeysDirectory);
        _fileSystem.File.WriteAllLines(ProductKeysPath, keyStrings);
    }

    /// <inheritdoc />
    public void InstallKeys(params string[] guidStrings)
    {
        // Unparseable strings are dropped, so a call with only bad strings ends at the empty-array
        // return.
        var guids = guidStrings
            .Select(x => Guid.TryParse(x.Trim(), out var parsed) ? parsed : (Guid?)null)
            .Where(x => x.HasValue)
            .Select(x => x.Value)
            .ToArray();

        InstallKeys(guids);
    }
}
