using System.Formats.Tar;
using System.IO.Compression;
using System.Runtime.InteropServices;
using JaldeVia.Core.Python;
using Xunit;

namespace RICBox.Tests.Python;

/// <summary>Every test that uses Python joins this collection: Python starts once per test process.</summary>
[CollectionDefinition("Python")]
public class PythonCollection : ICollectionFixture<PythonFixture>;

// Takes the venv RICBOX_PYENV names (made under the temp folder and set when unset or absent), initializes Python in it as a product plug-in does (PyEnvironment.Current is Env), and shuts Python down after the last test.
public class PythonFixture : IDisposable
{
    public PyEnvironment Env { get; } = new();

    public string PyenvPath { get; }

    public PythonFixture()
    {
        var pyenv = System.Environment.GetEnvironmentVariable(RICBoxPython.RICBOX_PYENV);
        PyenvPath = string.IsNullOrEmpty(pyenv)
            ? Path.Combine(Path.GetTempPath(), "RICBox.Tests", "pyenvs", "R_Tests" + RICBoxPython.GetArchSuffix(RuntimeInformation.ProcessArchitecture))
            : pyenv;
        System.Environment.SetEnvironmentVariable(RICBoxPython.RICBOX_PYENV, PyenvPath);
        if (!Directory.Exists(PyenvPath))
        {
            Env.VirtualEnvironmentsPath = Path.GetDirectoryName(PyenvPath)!;
            Env.CreateVirtualEnvironment(RICBoxPython.SupportedVersion, Path.GetFileName(PyenvPath)[..^"-x64".Length]);
        }
        Env.InitializeRICBoxDevelopmentEnvironment(PyenvPath);
    }

    public void Dispose() => Env.ShutdownPython();

    /// <summary>Writes a pure-Python wheel holding the package <paramref name="name"/> with <paramref name="init"/> as its __init__.py.</summary>
    public static string BuildWheel(string directory, string name, string version, string init)
    {
        var path = Path.Combine(directory, $"{name}-{version}-py3-none-any.whl");
        var info = $"{name}-{version}.dist-info";
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        void Add(string entry, string text)
        {
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(text);
        }
        Add($"{name}/__init__.py", init);
        Add($"{info}/METADATA", $"Metadata-Version: 2.1\nName: {name}\nVersion: {version}\n");
        Add($"{info}/WHEEL", "Wheel-Version: 1.0\nGenerator: RICBox.Tests\nRoot-Is-Purelib: true\nTag: py3-none-any\n");
        Add($"{info}/RECORD", $"{name}/__init__.py,,\n{info}/METADATA,,\n{info}/WHEEL,,\n{info}/RECORD,,\n");
        return path;
    }

    /// <summary>Packs files into a .tar.gz, as a plug-in ships its Python package.</summary>
    public static void BuildTarGz(string path, params string[] files)
    {
        using var gzip = new GZipStream(File.Create(path), CompressionLevel.Fastest);
        using var tar = new TarWriter(gzip, TarEntryFormat.Ustar);
        foreach (var file in files)
            tar.WriteEntry(file, Path.GetFileName(file));
    }
}
