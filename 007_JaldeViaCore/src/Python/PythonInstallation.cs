using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace JaldeVia.Core.Python;

/// <summary>
/// A tuple-like structure that represents a Python installation.
/// </summary>
public class PythonInstallation : IPythonLocator
{
    /// <summary>
    /// Gets the CPU architecture of this Python installation.
    /// </summary>
    public Architecture Architecture { get; }

    /// <summary>
    /// Gets the path to the Python interpreter.
    /// </summary>
    public string InterpreterPath { get; } = string.Empty;

    /// <summary>
    /// Gets the path to the Python installation home directory.
    /// </summary>
    public string HomePath { get; } = string.Empty;

    /// <summary>
    /// Gets the normalized version of this Python installation.
    /// </summary>
    public Version Version { get; } = new Version();

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonInstallation"/> class.
    /// </summary>
    public PythonInstallation()
    {
        // Defaults to the running process's architecture, so an empty instance still matches the
        // process that loads Python.
        Architecture = RuntimeInformation.ProcessArchitecture;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PythonInstallation"/> class.
    /// </summary>
    /// <param name="interpreterPath">The path to Python interpreter (<i>python.exe</i>).</param>
    /// <param name="homePath">The Python installation HOME path.</param>
    /// <param name="version">The normalized version of this Python installation.</param>
    /// <param name="architecture">The CPU architecture of this Python installation.</param>
    public PythonInstallation(string interpreterPath, string homePath, Version version, Architecture architecture)
    {
        InterpreterPath = interpreterPath;
        HomePath = homePath;
        Version = version;
        Architecture = architecture;
    }

    /// <summary>
    /// The string that represents this Python installation.
    /// </summary>
    /// <returns>
    /// The string in "Python X.Y-Arch (path to interpreter)" format.
    /// </returns>
    public override string ToString()
    {
        return $"Python {Version.Major}.{Version.Minor}-{Architecture} ({InterpreterPath})";
    }

    /// <summary>
    /// Windows names the runtime DLL by major and minor digits with no dot, e.g. version 3.11 gives
    /// "python311.dll" under the home directory.
    /// </summary>
    private static string GetWindowsPythonDllFilename(string home, Version version)
        => Path.Combine(home, $"python{version.Major}{version.Minor}.dll");

    private static string GetPythonDllFilename(string home, Version version)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return GetWindowsPythonDllFilename(home, version);
        // Elsewhere the shared library sits under the installation's lib folder, e.g. lib/libpython3.9.so.
        return Path.Combine(home, "lib", $"libpython{version.Major}.{version.Minor}.so");
    }

    /// <summary>
    /// Enumerates all Python installations on the machine.
    /// </summary>
    /// <returns>
    /// The enumeration of the <see cref="PythonInstallation"/> class.
    /// </returns>
    public IEnumerable<PythonInstallation> EnumerateInstallations()
    {
        // Shared across every hive so an interpreter registered under both current user and local
        // machine is yielded only once.
        var found = new SortedSet<string>();

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            foreach (var x in EnumerateRegistryInstallations(found))
                yield return x;
        else
            foreach (var x in EnumeratePosixInstallations(found))
                yield return x;

        yield break;
    }

    /// <summary>
    /// Off Windows: the pythonM.m interpreters in pyenv's versions (PYENV_ROOT, else ~/.pyenv) and on
    /// PATH whose installation (the folder above bin) holds the shared library.
    /// </summary>
    private static IEnumerable<PythonInstallation> EnumeratePosixInstallations(SortedSet<string> found)
    {
        var pyenvRoot = System.Environment.GetEnvironmentVariable("PYENV_ROOT")
            ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".pyenv");
        var versions = Path.Combine(pyenvRoot, "versions");
        var binFolders = (Directory.Exists(versions) ? Directory.GetDirectories(versions).Select(v => Path.Combine(v, "bin")) : [])
            .Concat((System.Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator));

        foreach (var bin in binFolders.Where(Directory.Exists))
            foreach (var pythonPath in Directory.GetFiles(bin, "python3.*"))
            {
                // "python3.9" gives 3.9; "python3.9-config" and the like do not parse.
                if (!Version.TryParse(Path.GetFileName(pythonPath)["python".Length..], out var version))
                    continue;
                var home = Path.GetDirectoryName(Path.GetDirectoryName(pythonPath))!;
                if (File.Exists(GetPythonDllFilename(home, version)) && found.Add(pythonPath))
                    yield return new PythonInstallation(pythonPath, home, version, RuntimeInformation.ProcessArchitecture);
            }
    }

    private static IEnumerable<PythonInstallation> EnumerateRegistryInstallations(SortedSet<string> found)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Current user is read before local machine, so a per-user entry wins when both point
            // at the same python.exe.
            foreach (var x in EnumerateRegisteryInstallations(Microsoft.Win32.Registry.CurrentUser, found))
                yield return x;
            foreach (var x in EnumerateRegisteryInstallations(Microsoft.Win32.Registry.LocalMachine, found))
                yield return x;
        }
        else throw new PlatformNotSupportedException();
    }

    private static IEnumerable<PythonInstallation> EnumerateRegisteryInstallations(Microsoft.Win32.RegistryKey hive, SortedSet<string> found)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Only the PythonCore key is read, and every entry under it is tagged with the process
            // architecture.
            using var pythonKeys64 = hive.OpenSubKey(@"SOFTWARE\Python\PythonCore");
            if (pythonKeys64 != null)
            {
                foreach (var x in EnumerateRegisteryInstallations(pythonKeys64,
                    found, RuntimeInformation.ProcessArchitecture))
                    yield return x;
            }
        }
        else throw new PlatformNotSupportedException();
    }

    private static IEnumerable<PythonInstallation> EnumerateRegisteryInstallations(Microsoft.Win32.RegistryKey pythonKeys, SortedSet<string> found, Architecture abi)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            foreach (var versionTag in pythonKeys.GetSubKeyNames())
            {
                // Stays true when the tag parses as a plain version; set false only for tags that
                // parse after "-32" is removed.
                var is64Bit = true;

                using (var installPathKey = pythonKeys.OpenSubKey(versionTag + @"\InstallPath"))
                {
                    if (installPathKey == null)
                        continue;

                    // Reads the key's default value; an entry without it is skipped.
                    var path = (string)installPathKey.GetValue(string.Empty);  // (Default) value
                    if (path == null)
                        continue;

                    var pythonPath = Path.Combine(path, "python.exe");
                    // Stale registry entries whose interpreter file is gone are dropped here.
                    if (!File.Exists(pythonPath))
                        continue;

                    if (!Version.TryParse(versionTag, out var version))
                    {
                        // Tags such as "3.9-32" only parse once the "-32" suffix is removed;
                        // anything still unparsable is skipped.
                        if (!Version.TryParse(versionTag.Replace("-32", string.Empty), out version))
                            continue;
                        is64Bit = false;
                    }

                    var pythonDll = GetPythonDllFilename(path, version);
                    // The runtime DLL must sit beside the interpreter, otherwise the installation
                    // cannot be embedded.
                    if (!File.Exists(pythonDll))
                        continue;

                    // The path is recorded as found before the architecture test, so a rejected
                    // entry still blocks later duplicates; tags without "-32" are kept only in an
                    // X64 process, tags with it only in an X86 process.
                    if (found.Add(pythonPath) && (is64Bit ? abi == Architecture.X64 : abi == Architecture.X86))
                        yield return new PythonInstallation(pythonPath, path, version, abi);
                }
            }
        }
        else throw new PlatformNotSupportedException();
    }

}
