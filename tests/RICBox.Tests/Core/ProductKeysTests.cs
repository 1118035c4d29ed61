/*
 * ProductKeys keeps one GUID per line in the file at ProductKeysPath. Installing merges the valid
 * new keys with those already stored, writes the file and creates ProductKeysDirectory. Reading
 * trims each line and keeps only those that parse. InMemoryFileSystem gives ProductKeys an
 * IFileSystem built from DispatchProxy forwarders whose calls land in a Files dictionary and a
 * Directories set, so the tests can inspect the written lines directly.
 */
using System.IO.Abstractions;
using System.Reflection;
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

public class ProductKeysTests
{
    static readonly Guid A = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");
    static readonly Guid B = Guid.Parse("7c9e6679-7425-40de-944b-e07fc1f90ae7");

    readonly InMemoryFileSystem _files = new();
    /// <summary>
    /// A new ProductKeys on every access makes each call go to the files again instead of to
    /// anything one instance holds.
    /// </summary>
    ProductKeys Keys => new(_files.FileSystem);

    [Fact]
    public void InstalledKeysAreFoundAgain()
    {
        Keys.InstallKeys(A.ToString());

        Assert.Equal([A], Keys.GetInstalledKeys());
        Assert.True(Keys.HasKey(A.ToString().ToUpperInvariant()));
        Assert.False(Keys.HasKey(B));
        // A string that is not a GUID gives false rather than an exception.
        Assert.False(Keys.HasKey("not a key"));
    }

    [Fact]
    public void ReadingSkipsBadLinesAndTrims()
    {
        _files.Files[ProductKeys.ProductKeysPath] = ["  " + A + " ", "", "junk", B.ToString()];

        Assert.Equal([A, B], Keys.GetInstalledKeys());
    }

    [Fact]
    public void InstallingKeepsExistingKeysOnceAndDropsBadStrings()
    {
        Keys.InstallKeys(A);
        // Trace: A is already stored, " " + B is trimmed to B, and the second A, the second B and
        // "junk" are dropped, so the file holds A and then B.
        Keys.InstallKeys(" " + B, A.ToString(), "junk", B.ToString());

        Assert.Equal([A.ToString(), B.ToString()], _files.Files[ProductKeys.ProductKeysPath]);
        Assert.Contains(ProductKeys.ProductKeysDirectory, _files.Directories);
    }

    [Fact]
    public void AnEmptyInstallTouchesNothing()
    {
        // With no valid key, neither a file nor a directory is created.
        Keys.InstallKeys(Array.Empty<Guid>());
        Keys.InstallKeys("junk");

        Assert.Empty(_files.Files);
        Assert.Empty(_files.Directories);
    }

    /// <summary>
    /// An IFileSystem over a dictionary of files, answering only the calls ProductKeys makes.
    /// </summary>
    class InMemoryFileSystem
    {
        public Dictionary<string, string[]> Files { get; } = new();
        public HashSet<string> Directories { get; } = new();
        public IFileSystem FileSystem { get; }

        public InMemoryFileSystem()
        {
            var file = Proxy<IFile>(this);
            var directory = Proxy<IDirectory>(this);
            // Property reads arrive as getter methods, so "get_File" answers with the file proxy
            // and any other member, here the Directory getter, with the directory proxy.
            FileSystem = Proxy<IFileSystem>(this, (name, _) => name == "get_File" ? file : directory);
        }

        /// <summary>
        /// Dispatch is by method name alone, so IFile and IDirectory calls share this switch; any
        /// other member throws NotSupportedException carrying its name.
        /// </summary>
        object? Call(string name, object?[] args) => name switch
        {
            "Exists" => Files.ContainsKey((string)args[0]!),
            "ReadAllLines" => Files[(string)args[0]!],
            "WriteAllLines" => Files[(string)args[0]!] = ((IEnumerable<string>)args[1]!).ToArray(),
            "CreateDirectory" => Directories.Add((string)args[0]!) ? null : null,
            _ => throw new NotSupportedException(name),
        };

        static T Proxy<T>(InMemoryFileSystem owner, Func<string, object?[], object?>? call = null)
        {
            var proxy = DispatchProxy.Create<T, Forwarder>();
            (proxy as Forwarder)!.Call = call ?? owner.Call;
            return proxy;
        }
    }

    public class Forwarder : DispatchProxy
    {
        public Func<string, object?[], object?> Call { get; set; } = null!;

        /// <summary>
        /// A null argument array is turned into an empty one before it reaches Call.
        /// </summary>
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => Call(targetMethod!.Name, args ?? []);
    }
}
