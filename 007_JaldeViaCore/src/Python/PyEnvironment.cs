using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Runtime.InteropServices;
using Nito.AsyncEx;
using NLog;
using Python.Runtime;
using JaldeVia.Core.Extensions;
using JaldeVia.Core.IO;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Util;
using static System.Runtime.InteropServices.RuntimeInformation;
using File = System.IO.File;

namespace JaldeVia.Core.Python;

public class PyEnvironment : IPyEnvironment, IDisposable
{
    /// <summary>
    /// The pip version is read from this name (the second '-'-separated field), so the name must
    /// keep the "pip-&lt;version&gt;-..." shape.
    /// </summary>
    public const string PipFilename = "pip-21.2.4-py3-none-any.whl";
    public const string PythonLibZipFilename = "python311.zip";
    public const string PythonDllFilename = "python311.dll";

    private readonly IFileSystem _fileSystem;

    private readonly IEnvironment _environment;

    private readonly IExecuteShellCommand _shell;

    private readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    private readonly string? _originalPath;

    public PyEnvironment(IFileSystem fileSystem, IEnvironment environment, IExecuteShellCommand shell, IPythonLocator locator)
    {
        _fileSystem = fileSystem;
        _shell = shell;
        _environment = environment;

        // Captured once, so every later PATH rewrite prepends to this value instead of stacking,
        // and ShutdownPython restores it.
        _originalPath = _environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Process);

        // Materialized once; LocatePython only searches this snapshot.
        PythonInstallations = locator.EnumerateInstallations().ToList();

        foreach (var p in PythonInstallations)
            _logger.Trace($"Python found: Version={p.Version}, Arch={p.Architecture}, Path={p.HomePath}");
    }

    public PyEnvironment() : this(new FileSystem(), new Environment(), new ShellCommandExecutor(), new PythonInstallation())
    {
    }

    public System.Version MinPythonVersion { get; } = RICBoxPython.SupportedVersion;

    /// <summary>
    /// Patch 99 lets any patch of the supported version (e.g. 3.11.x) pass the range check in LocatePython.
    /// </summary>
    public System.Version MaxPythonVersion { get; } = new(RICBoxPython.SupportedVersion.Major, RICBoxPython.SupportedVersion.Minor, 99);

    public System.Version RICBoxPythonVersion { get; } = RICBoxPython.SupportedVersion;

    public string VirtualEnvironmentsPath { get; set; } = DefaultPaths.RICBoxPythonEnvironmentsPath;

    public string ActiveVirtualEnvironmentName { get; private set; } = string.Empty;
    /// <summary>
    /// Set only at the end of a successful initialization and cleared by ShutdownPython.
    /// </summary>
    public static IPyEnvironment? Current { get; internal set; }

    public List<PythonInstallation> PythonInstallations { get; }

    public bool IsPythonRunning => PythonEngine.IsInitialized;

    /// <summary>
    /// True whenever VIRTUAL_ENV exists in the process environment, whatever its value.
    /// </summary>
    public bool IsVirtualEnvironment => _environment.GetEnvironmentVariable("VIRTUAL_ENV", EnvironmentVariableTarget.Process) is not null;
    #region Private Methods

    /// <summary>
    /// One dedicated thread owns Initialize/BeginAllowThreads and EndAllowThreads/Shutdown, so the
    /// saved thread state is restored on the thread that saved it.
    /// </summary>
    AsyncContextThread? _pythonAsyncThread;

    void CreateAsyncContextThread()
    {
        if (_pythonAsyncThread is null)
        {
            _pythonAsyncThread = new AsyncContextThread();
            // Not awaited; work queued later on the same context runs after it.
            _pythonAsyncThread.Factory.Run(() =>
            {
                if (Thread.CurrentThread.Name == null)
                    Thread.CurrentThread.Name = "Python Thread";
            });
        }
    }

    #endregion

    #region Installation

    nint _pythonThreadState = nint.Zero;

    [ExcludeFromCodeCoverage]
    public void InitializePython(System.Version version)
    {
        var pythonHome = LocatePython(version).HomePath;

        _logger.Trace("Initializing python in " + pythonHome);

        CreateAsyncContextThread();

        // set pythonnet pathing variables
        var pythonPath = Util.Runtime.IsWindows ? string.Join(';', _fileSystem.Path.Combine(pythonHome, PythonLibZipFilename), _fileSystem.Path.Combine(pythonHome, "DLLs"),
            _fileSystem.Path.Combine(pythonHome, "lib"), _fileSystem.Path.Combine(pythonHome, "scripts"), _fileSystem.Path.Combine(new[] {pythonHome}),
            _fileSystem.Path.Combine(pythonHome, "lib", "site-packages"))
            : string.Join(':', [.. PosixLibraryPaths(pythonHome), SitePackages(pythonHome)]);


        // Python home goes first so its DLLs resolve before anything else on PATH.
        string path = pythonHome + System.IO.Path.PathSeparator + _originalPath;

        // Set embedded meta-environment variables for Python.  Alternatively, use standard environment variables
        _environment.SetEnvironmentVariable("PATH", path);
        _environment.SetEnvironmentVariable("PYTHONHOME", pythonHome);
        _environment.SetEnvironmentVariable("PYTHONPATH", pythonPath);
        // ProgramName, PythonHome and PythonPath must be set before PythonEngine.Initialize, which
        // reads them.
        // pythonnet 3 loads the runtime library named here (it can only be set before Initialize).
        if (!PythonEngine.IsInitialized)
            global::Python.Runtime.Runtime.PythonDLL = PythonLibrary(pythonHome);
        PythonEngine.ProgramName = Util.Runtime.IsWindows ? _fileSystem.Path.Combine(pythonHome, "python.exe") : _fileSystem.Path.Combine(pythonHome, "bin", PosixPythonName);
        PythonEngine.PythonHome = pythonHome;

        // Render module search path in order to eliminate harmless warnings.
        PythonEngine.PythonPath = pythonPath;

        // create a EMPTY python "site" module or the first scope statement will try to load "site-packages" module and fail when the app is packaged.
        // must be called prior to any calls to Python.Runtime.dll
        // See https://github.com/pythonnet/pythonnet/issues/141
        PythonEngine.SetNoSiteFlag();

        _pythonAsyncThread!.Factory.Run(() =>
        {
            PythonEngine.Initialize();
            // Initialize leaves the GIL held by this thread; releasing it here lets Py.GIL() on
            // other threads proceed instead of blocking forever. The state is kept for
            // ShutdownPython.
            _pythonThreadState = PythonEngine.BeginAllowThreads();
        }).GetAwaiter().GetResult();

        // so you can retrieve it globally
        CreateScope();

        // Register the BigInteger codec
        var bigIntCodec = new BigIntegerCodec();
        PyObjectConversions.RegisterEncoder(bigIntCodec);
        PyObjectConversions.RegisterDecoder(bigIntCodec);

        Current = this;
    }

    [ExcludeFromCodeCoverage]
    public string CreateVirtualEnvironment(System.Version version, string name, IProgress<PluginProgress>? progress = null, CancellationToken token = default)
    {
        var installation = LocatePython(version);
        var pythonHome = installation.HomePath;
        var python = installation.InterpreterPath;

        // try to create the paths first
        var venvPath = _fileSystem.Path.Combine(VirtualEnvironmentsPath, name + GetArchSuffix(installation.Architecture));

        // An existing directory is returned without checking its contents;
        // InitializeVirtualEnvironment validates it later.
        if (_fileSystem.Directory.Exists(venvPath))
            return venvPath;

        _logger.Trace("Using " + python);
        _logger.Trace("Creating virtual environment in " + venvPath);

        progress?.Report(new PluginProgress("Creating virtual environment"));

        _fileSystem.Directory.CreateDirectory(VirtualEnvironmentsPath);

        // cmd /C strips one outer pair of quotes, so the extra pair keeps the quoted interpreter
        // path and the quoted venv path intact.
        var args = Util.Runtime.IsWindows ? $"/C \"\"{python}\" -m venv \"{venvPath}\"\"" : $"/C \"{python}\" -m venv \"{venvPath}\"";
        // Runs the async call on the thread pool and blocks, so a caller's synchronization context
        // cannot deadlock the wait.
        var result = Task.Run(() => _shell.ExecuteAsync(ShellName, ShellArgs(args), TimeSpan.FromMinutes(5), token)).GetAwaiter().GetResult();

        // Only stdout is attached on failure.
        return result.ExitCode == 0
            ? venvPath
            : throw new Exception("Error creating virtual environment " + venvPath)
            {
                Data =
                {
                    ["args"] = args,
                    ["name"] = name,
                    ["stdout"] = result.Output,
                    ["exitcode"] = result.ExitCode
                }
            };
    }

    public void CreateCompleteVirtualEnvironment(System.Version version, string name, IProgress<PluginProgress>? progress = null, CancellationToken token = default)
    {
        var venvPath = CreateVirtualEnvironment(version, name, progress, token);
        
        // Cancellation returns without an error and leaves a partial environment; the next call
        // reuses its directory because CreateVirtualEnvironment returns early when it exists.
        if (token.IsCancellationRequested)
            return;

        InitializeVirtualEnvironment(venvPath, progress, token);

        if (token.IsCancellationRequested)
            return;

        // Requires the engine running and VIRTUAL_ENV set, both done by
        // InitializeVirtualEnvironment.
        InstallPip(token);
    }

    public void InitializeVirtualEnvironment(string venvPath, IProgress<PluginProgress>? progress = null, CancellationToken token = default)
    {
        _logger.Trace("Initializing virtual environment in " + venvPath);

        progress?.Report(new PluginProgress("Initializing virtual environment"));

        // Both checks run before any environment variable or engine setting changes.
        ThrowIfNotVirtualEnvironment(venvPath);

        ThrowIfPythonNotFoundInVirtualEnvironment(venvPath);

        // A running engine is never restarted; with a different venv only PATH, VIRTUAL_ENV and
        // the sys values below are rewritten.
        if (PythonEngine.IsInitialized)
        {
            // Ordinal comparison, so paths differing only in case count as different environments.
            if (_environment.GetEnvironmentVariable("VIRTUAL_ENV", EnvironmentVariableTarget.Process)?.Equals(venvPath, StringComparison.Ordinal) is true)
            {
                _logger.Trace("Python virtual environment already initialized");

                ResetScope();
            }
        }

        CreateAsyncContextThread();

        var venvScripts = _fileSystem.Path.Combine(venvPath, Util.Runtime.IsWindows ? "scripts" : "bin");

        // the first line of pyvenv.cfg holds the python home
        var homeLine = _fileSystem.File.ReadLines(_fileSystem.Path.Combine(venvPath, "pyvenv.cfg")).Take(1).First(); // i.e. "home = C:\Python39"
        // Skips the 7 characters of "home = ", e.g. "home = C:\Python39" gives "C:\Python39".
        var pythonHome = homeLine[7..^0];
        // A posix venv names the interpreter's bin folder; the home is the prefix above it.
        if (!Util.Runtime.IsWindows)
            pythonHome = _fileSystem.Path.GetDirectoryName(pythonHome)!;

        // set pythonnet pathing variables
        var pythonPath = Util.Runtime.IsWindows ? string.Join(';', _fileSystem.Path.Combine(pythonHome, PythonLibZipFilename), _fileSystem.Path.Combine(pythonHome, "DLLs"),
            _fileSystem.Path.Combine(pythonHome, "lib"), _fileSystem.Path.Combine(new[] {pythonHome}),
            venvPath, _fileSystem.Path.Combine(venvPath, "lib", "site-packages"))
            : string.Join(':', [.. PosixLibraryPaths(pythonHome), pythonHome, venvPath, SitePackages(venvPath)]);

        // Scripts first so a bare "python" run through cmd, as in InstallWheel and PipFreeze,
        // resolves to the venv interpreter.
        string path = venvScripts + System.IO.Path.PathSeparator + pythonHome + System.IO.Path.PathSeparator + _originalPath;

        _environment.SetEnvironmentVariable("PATH", path);
        // Read by IsVirtualEnvironment and compared on the next call.
        _environment.SetEnvironmentVariable("VIRTUAL_ENV", venvPath);

        // the virtual env only has a partial  python .dll file, so we need to link to the one in the Python39 folder manually
        // (pythonnet 3 takes it before Initialize only)
        if (!PythonEngine.IsInitialized)
            global::Python.Runtime.Runtime.PythonDLL = PythonLibrary(pythonHome);

        // if virtual env, then it should be the python from the virtual env
        PythonEngine.ProgramName = _fileSystem.Path.Combine(venvScripts, PythonExe);
        PythonEngine.PythonHome = pythonHome;

        // Render module search path in order to eliminate harmless warnings.
        PythonEngine.PythonPath = pythonPath;

        // create a EMPTY python "site" module or the first scope statement will try to load "site-packages" module and fail when the app is packaged.
        // must be called prior to any calls to Python.Runtime.dll
        // See https://github.com/pythonnet/pythonnet/issues/141
        PythonEngine.SetNoSiteFlag();

        // only initialize python if it is not running yet
        if (!PythonEngine.IsInitialized)
        {
            _pythonAsyncThread!.Factory.Run(() =>
            {
                PythonEngine.Initialize();
                // Runs only on the first initialization, so there is exactly one saved state for
                // ShutdownPython to restore.
                _pythonThreadState = PythonEngine.BeginAllowThreads();
            }).GetAwaiter().GetResult();
        }

        // so you can retrieve it globally
        ResetScope();

        // need to tell python we're using a virtual environment
        // Generally the steps are:
        // 1. Set environment variables
        // 2. Create a new scope
        // 3. Set the sys.executable, sys.path, sys.prefix, sys.exec_prefix, sys.base_prefix, and sys.base_exec_prefix variables
        // 4. Fix _base_executable  
        //      https://github.com/python/cpython/issues/79978
        // 5. Set multiprocessing.set_executable to pythonw_exe
        using (Py.GIL())
        {
            // Not null here: ResetScope has just recreated the scope on a running engine.
            var locals = GetScope();

            locals.Set("venvPath", venvPath);
            locals.Set("venvScripts", venvScripts);
            locals.Set("pythonPath", pythonPath);
            locals.Set("pythonHome", pythonHome);

            // https://github.com/python/cpython/issues/89815
            // https://github.com/python/cpython/issues/79978
            // https://bugs.python.org/issue43175
            const string initScript = @"
import os
import sys
from pathlib import Path
sys.executable = str(Path(venvScripts) / ('python.exe' if os.name == 'nt' else 'python'))
sys.path = pythonPath.split(os.pathsep)
sys.prefix = venvPath
sys.exec_prefix = venvPath
sys.base_prefix = pythonHome
sys.base_exec_prefix = pythonHome

# For more see https://github.com/python/cpython/issues/79978
import multiprocessing
pythonw_exe = str(Path(pythonHome) / 'pythonw.exe') if os.name == 'nt' else sys.executable
sys._base_executable = pythonw_exe
multiprocessing.set_executable(pythonw_exe)
";
            // sys.path is replaced as a whole, dropping any entries Python added at startup.
            locals.Exec(initScript);
        }

        // Register the BigInteger codec
        var bigIntCodec = new BigIntegerCodec();
        PyObjectConversions.RegisterEncoder(bigIntCodec);
        PyObjectConversions.RegisterDecoder(bigIntCodec);

        // Only the platform's separator is treated as one; a path ending in it gives an empty name.
        var pathSplits = venvPath.Split(System.IO.Path.DirectorySeparatorChar);
        ActiveVirtualEnvironmentName = pathSplits[^1];
        
        Current = this;
    }

    public void CreateRICBoxVirtualEnvironment(string pluginName, IProgress<PluginProgress>? progress = null, CancellationToken token = default)
    {
        // "R_" as in RICBoxPython.GetDefaultPyenvPath, where PluginManager looks for it.
        CreateCompleteVirtualEnvironment(RICBoxPythonVersion, "R_" + pluginName, progress, token);
    }

    public void InitializeRICBoxDevelopmentEnvironment(string devVenvPath, IProgress<PluginProgress>? progress = null, CancellationToken token = default)
    {
        // The folder holding the venv, so that VirtualEnvironmentsPath + ActiveVirtualEnvironmentName is the venv again.
        VirtualEnvironmentsPath = _fileSystem.Path.GetDirectoryName(devVenvPath)!;
        InitializeVirtualEnvironment(devVenvPath, progress, token);
    }

    [ExcludeFromCodeCoverage]
    public void InstallPip(CancellationToken token = default)
    {
        _ = PythonEngine.IsInitialized ? true : throw new Exception("Python engine is not initialized");
        _ = IsVirtualEnvironment ? true : throw new Exception("Python engine is not a virtual environment");

        System.Version pipVersion = new(PipFilename.Split('-')[1]);

        // Assumes the active venv sits directly under VirtualEnvironmentsPath, as
        // CreateVirtualEnvironment places it.
        var venvPath = _fileSystem.Path.Combine(VirtualEnvironmentsPath, ActiveVirtualEnvironmentName);
        if (!IsPackageInstalled(venvPath, "pip", pipVersion))
        {
            using TemporaryDirectory tempDir = new(_fileSystem);
            // The temporary directory is removed when tempDir is disposed, so the install must
            // finish inside this block.
            EmbeddedResource.ExtractEmbeddedResource(PipFilename, typeof(PyEnvironment).Assembly, tempDir.Directory);
            var wheelPath = _fileSystem.Path.Combine(tempDir.Directory, PipFilename);

            InstallWheel(wheelPath, token: token);
        }
        else
            _logger.Trace($"Pip {pipVersion} already installed.");
    }


    public bool IsPackageInstalled(string packageName, System.Version minimumVersion)
    {
        var venvPath = _fileSystem.Path.Combine(VirtualEnvironmentsPath, ActiveVirtualEnvironmentName);
        var installed = IsPackageInstalled(venvPath, packageName, minimumVersion);

        if (installed)
            _logger.Trace($"{packageName} is installed, version {minimumVersion}");
        else
            _logger.Trace($"{packageName} is not installed, version {minimumVersion}");

        return installed;
    }

    public bool IsPackageInstalled(string venvPath, string packageName, System.Version minimumVersion)
    {
        // get all matching dist-info directories of the package
        var packages = _fileSystem.Directory.EnumerateDirectories(SitePackages(venvPath),
            packageName + @"-*dist-info");
        if (packages.Any())
        {
            // Only the first match in enumeration order is checked when several dist-info
            // directories exist.
            var pipVersionDir = new DirectoryInfo(packages.First()).Name; // take first
            // E.g. "pip-21.2.4.dist-info" becomes "pip-21.2.4", and field 1 is "21.2.4"; a package
            // name containing '-' shifts the fields.
            var strVersion = pipVersionDir[..^".dist-info".Length].Split('-')[1];

            // HACK: the pip github version says version 22 is a candidate
            // in that case ignore but at least 21.3
            if (strVersion.Contains('+'))
                strVersion = strVersion.Split('+')[0];

            // E.g. "1.0.dev3" becomes "1.0.3".
            strVersion = strVersion.Replace("dev", string.Empty);

            // Throws on any remaining non-numeric part (e.g. "1.0rc1") or a single-number version
            // such as "22".
            System.Version version = new(strVersion);
            // Any version with a nonzero major, minor or build part compares above
            // 0.0.0.2147483647; the minimum is below it only when its first three parts are zero,
            // e.g. 0.0 or 0.0.0.5.
            System.Version extraDevVersion = new(0, 0, 0, int.MaxValue);

            // only permit the development version if the minimum version is less than the dev version
            if (version > extraDevVersion && minimumVersion < extraDevVersion)
                return false;

            return version >= minimumVersion;
        }

        return false;
    }

    [ExcludeFromCodeCoverage]
    public void InstallWheel(string packageName, bool online = false, string? extraIndexUrl = null, string? linksDirectory = null,
        CancellationToken token = default)
    {
        _ = PythonEngine.IsInitialized ? true : throw new Exception("Python engine is not initialized");
        _ = IsVirtualEnvironment ? true : throw new Exception("Python engine is not a virtual environment");

        // packageName may be a wheel file path; it is quoted so paths with spaces survive cmd.
        var args = "/C python -m pip install \"" + packageName + "\" --upgrade";

        // Offline mode stops pip from using any index, so only the given file and --find-links are
        // used.
        if (!online)
            args += " --no-index";

        if (!string.IsNullOrEmpty(extraIndexUrl))
            args += " --extra-index-url=\"" + extraIndexUrl + "\"";

        if (!string.IsNullOrEmpty(linksDirectory))
            args += " --find-links=\"" + linksDirectory + "\"";

        _logger.Trace("Installing wheel: " + packageName);

        // "python" resolves through the PATH set by InitializeVirtualEnvironment.
        var result = Task.Run(async () => await _shell.ExecuteAsync(ShellName, ShellArgs(args), TimeSpan.FromMinutes(5), token)).GetAwaiter().GetResult();

        if (result.ExitCode != 0)
            throw new Exception("Error installing wheel " + packageName)
            {
                Data =
                {
                    ["args"] = args,
                    ["filename"] = packageName,
                    ["stdout"] = result.Output,
                    ["error"] = result.Error,
                    ["exitcode"] = result.ExitCode
                }
            };
    }

    [ExcludeFromCodeCoverage]
    public void PipFreeze(CancellationToken token = default)
    {
        if (!PythonEngine.IsInitialized)
            throw new Exception("Python engine is not initialized");
        if (!IsVirtualEnvironment)
            throw new Exception("Python engine is not a virtual environment");

        var args = "/C python -m pip freeze";

        Task.Run(async () => await _shell.ExecuteAsync(ShellName, ShellArgs(args), TimeSpan.FromMinutes(5), token)).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Installs the matching Elmerex RICBox python plugin from the given python package prefix
    /// </summary>
    /// <param name="pythonPackageName">This should match the python package name you provided in your dependencies during poetry build</param>
    /// <param name="token">Cancellation token</param>
    [ExcludeFromCodeCoverage]
    public void InstallRICBoxPlugin(string pluginContentsDirectory, string pythonPackageName, IProgress<PluginProgress>? progress = null, CancellationToken token = default)
    {
        // Only an empty name means there is nothing to install.
        if (pythonPackageName == string.Empty)
        {
            _logger.Trace("Plugin uses python, but does not have a package to install");
            return;
        }

        // E.g. "mypkg*-<platform>.tar.gz".
        var searchPattern = pythonPackageName + "*-" + Util.Runtime.PythonPlatformString + ".tar.gz";
        // Takes the last match in enumeration order; null when none match.
        var tarballPath = _fileSystem.Directory.EnumerateFiles(pluginContentsDirectory, searchPattern).Reverse().FirstOrDefault();

        _logger.Trace("Looking for RICBox plugin tarball " + tarballPath);

        if (string.IsNullOrWhiteSpace(tarballPath))
        {
            _logger.Warn(searchPattern + " not found next to plugin assembly");
            return;
        }

        var tarballName = System.IO.Path.GetFileNameWithoutExtension(tarballPath);
        // E.g. "mypkg-1.2.0-<platform>.tar.gz": the name without extension ends in ".tar", which
        // is cut, and field 1 is "1.2.0".
        var strVersion = tarballName[..^".tar".Length].Split("-")[1];

        // HACK: the github version says version 22 is a candidate
        // in that case ignore but at least 21.3
        if (strVersion.Contains('+'))
            strVersion = strVersion.Split("+")[0];

        var version = new System.Version(strVersion.Replace("dev", string.Empty));

        // Installs only when the installed version is older than the tarball's, or absent.
        if (!IsPackageInstalled(pythonPackageName, version))
        {
            progress?.Report(new PluginProgress("Installing RICBox plugin (" + pythonPackageName + ")"));

            _ = PythonEngine.IsInitialized ? true : throw new Exception("Python engine is not initialized");
            _ = IsVirtualEnvironment ? true : throw new Exception("Python engine is not a virtual environment");

            using var tempDir = new TemporaryDirectory(_fileSystem);

            _logger.Trace("Extracting RICBox plugin tarball to temporary directory " + tempDir.Directory);

            // Cancellation is checked after extraction; returning disposes the temporary
            // directory.
            tarballPath.ExtractTarGz(tempDir.Directory);
            if (token.IsCancellationRequested)
                return;

            // First wheel whose file name starts with the package name (case-sensitive prefix
            // match).
            var wheelPath = _fileSystem
                .Directory
                .EnumerateFiles(tempDir.Directory, "*.whl")
                .Select(f => _fileSystem.Path.GetFileName(f))
                .FirstOrDefault(f => f.StartsWith(pythonPackageName));

            if (string.IsNullOrWhiteSpace(wheelPath))
                throw new Exception("Unable to locate RICBox plugin " + pythonPackageName + " in " + tarballPath);

            // --find-links points at the extracted tarball so bundled dependencies resolve
            // offline.
            InstallWheel(_fileSystem.Path.Combine(tempDir.Directory, wheelPath), false, null, tempDir.Directory, token);
        }
    }

    public void CreateScope()
    {
        if (!PythonEngine.IsInitialized)
            return;

        using (Py.GIL())
        {
            // The old scope is disposed before a new one is created under the same name.
            GetScope()?.Dispose();
            _scope = Py.CreateScope(INITIAL_SCOPE);
        }
    }

    public void ResetScope()
    {
        if (!PythonEngine.IsInitialized)
            return;

        // Drops the default scope, the only one this class keeps.
        using (Py.GIL())
            _scope?.Dispose();
        _scope = null;

        CreateScope();
    }

    #endregion

    public void ShutdownPython()
    {
        if (!PythonEngine.IsInitialized || _pythonAsyncThread is null)
            return;

        _logger.Trace("Shutting down python");

        _pythonAsyncThread.Factory.Run(() =>
        {
            // Must run on the Python thread before Shutdown: it reacquires the GIL released by
            // BeginAllowThreads.
            PythonEngine.EndAllowThreads(_pythonThreadState);
            PythonEngine.Shutdown();
        }).GetAwaiter().GetResult();

        // Join ends the thread's queue and waits for it to exit, so the thread is gone before it
        // is disposed.
        _pythonAsyncThread.Join();
        _pythonAsyncThread.Dispose();
        _pythonAsyncThread = null;

        _environment.SetEnvironmentVariable("PATH", _originalPath);
        _environment.SetEnvironmentVariable("VIRTUAL_ENV", null);

        // Cleared so InstallPip and IsPackageInstalled no longer point at the old venv.
        ActiveVirtualEnvironmentName = string.Empty;

        Current = null;
        _scope = null;

        GC.Collect(2, GCCollectionMode.Forced, blocking: true, compacting: true);
    }


    #region Validation

    void ThrowIfPythonNotFoundInVirtualEnvironment(string venvPath)
    {
        // Checked under Scripts, where venv places the Windows interpreter.
        var venvPython = _fileSystem.Path.Combine(venvPath, Util.Runtime.IsWindows ? "Scripts" : "bin", PythonExe);
        if (!_fileSystem.File.Exists(venvPython))
            throw new FileNotFoundException("Python not found", venvPython);
    }

    void ThrowIfNotVirtualEnvironment(string venvPath)
    {
        var venvPython = _fileSystem.Path.Combine(venvPath, Util.Runtime.IsWindows ? "Scripts" : "bin", "activate");
        if (!_fileSystem.File.Exists(venvPython))
            throw new InvalidOperationException($"Python Home ({venvPath}) is not a virtual environment");
    }

    public PythonInstallation LocatePython(System.Version version)
    {
        // find first matching version. Likely there's only one for the OS/Build combo running, but might be some 64bit/32bit combos
        var installation =
            PythonInstallations.FirstOrDefault(p => p.Version == version);

        // Requires exact Version equality: 3.9 does not match an installation reported as 3.9.7. A
        // missing version is reported before an unsupported one.
        if (installation is null)
            throw new Exception($"Unable to locate Python {version}");

        if (version < MinPythonVersion || version > MaxPythonVersion)
            throw new Exception($"Python {version} is unsupported");

        return installation;
    }

    /// <summary>
    /// Any architecture other than X64, including Arm64, gets "-x86".
    /// </summary>
    static string GetArchSuffix(Architecture arch) => arch == Architecture.X64 ? "-x64" : "-x86";

    // Off Windows: pyenv/posix layout (bin/, lib/python3.11/, lib/libpython3.11.so) and /bin/sh for cmd.exe.
    static string PythonExe => Util.Runtime.IsWindows ? "python.exe" : "python";

    string PosixPythonName => $"python{RICBoxPythonVersion.Major}.{RICBoxPythonVersion.Minor}";

    string PythonLibrary(string home) => Util.Runtime.IsWindows
        ? _fileSystem.Path.Combine(home, PythonDllFilename)
        : _fileSystem.Path.Combine(home, "lib", $"lib{PosixPythonName}.so");

    string SitePackages(string prefix) => Util.Runtime.IsWindows
        ? _fileSystem.Path.Combine(prefix, "Lib", "site-packages")
        : _fileSystem.Path.Combine(prefix, "lib", PosixPythonName, "site-packages");

    string[] PosixLibraryPaths(string home) =>
    [
        _fileSystem.Path.Combine(home, "lib", PosixPythonName.Replace(".", "") + ".zip"), _fileSystem.Path.Combine(home, "lib", PosixPythonName),
        _fileSystem.Path.Combine(home, "lib", PosixPythonName, "lib-dynload")
    ];

    static string ShellName => Util.Runtime.IsWindows ? "cmd.exe" : "/bin/sh";

    /// <summary>
    /// cmd.exe takes "/C &lt;command&gt;" as it is; /bin/sh gets the command as one quoted -c argument.
    /// </summary>
    static string ShellArgs(string args) => Util.Runtime.IsWindows ? args : "-c \"" + args[3..].Replace("\"", "\\\"") + "\"";

    #endregion

    #region Scope Invoke

    const string INITIAL_SCOPE = "Default";

    // sets up the global python context
    [DebuggerStepThrough]
    static PyModule? GetScope() => PythonEngine.IsInitialized ? _scope : null;

    // pythonnet 3 keeps no registry of named scopes, so the default one is held here.
    static PyModule? _scope;

    [DebuggerStepThrough]
    async Task InvokeAsync(Action action)
    {
        // NB: IMPORTANT: DO NOT EXECUTE ANY CODE OUTSIDE OF THE ACTION DELEGATE - RESULTS IN STACKOVERFLOW
        // see https://bugs.python.org/issue43197
        await Task.Run(() =>
            {
                using (Py.GIL())
                    action();
            }).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // write all exceptions to the log
                    foreach (var ex in t.Exception.InnerExceptions)
                    {
                        _logger.Error(ex);
                        if (ex is PythonException pyex)
                            _logger.Debug(pyex.GetPythonStackTrace());
                    }

                    // we have to re-throw here otherwise the original exception will be swallowed (we are awaiting after all)
                    throw t.Exception;
                }
            });
    }

    /// <summary>
    /// Invokes the specified action delegate within the dynamically created
    /// 'Starter' scope and return the result of running that action.
    /// </summary>
    /// <param name="action">An instance of <see cref="PyModule"/> representing the Python scope in which to run the script</param>
    [DebuggerStepThrough]
    public void Invoke(Action<PyModule?> action)
    {
        // Runs on the calling thread, holding the GIL only for the duration of the delegate.
        try
        {
            using (Py.GIL())
                action(GetScope());
        }
        catch (Exception ex)
        {
            _logger.Error(ex);

            if (ex is PythonException pyex)
                _logger.Debug(pyex.GetPythonStackTrace());

            throw;
        }
    }

    /// <summary>
    /// Invokes the specified action delegate within the dynamically created
    /// 'Starter' scope and return the result of running that action.
    /// </summary>
    /// <param name="action">An instance of <see cref="PyModule"/> representing the Python scope in which to run the script</param>
    [DebuggerStepThrough]
    public async Task InvokeAsync(Action<PyModule?> action)
    {
        // NB: IMPORTANT: DO NOT EXECUTE ANY CODE OUTSIDE OF THE ACTION DELEGATE - RESULTS IN STACKOVERFLOW
        // see https://bugs.python.org/issue43197
        await Task.Run(() =>
        {
            // Runs on a thread-pool thread, not the dedicated Python thread.
            using (Py.GIL())
                action(GetScope());
        }).ContinueWith(t =>
        {
            // Rethrowing t.Exception makes the awaiting caller receive the AggregateException
            // itself, not the inner PythonException.
            if (t.IsFaulted)
            {
                // write all exceptions to the log
                foreach (var ex in t.Exception.InnerExceptions)
                {
                    _logger.Error(ex);
                    if (ex is PythonException pyex)
                        _logger.Debug(pyex.GetPythonStackTrace());
                }

                // we have to re-throw here otherwise the original exception will be swallowed (we are awaiting after all)
                throw t.Exception;
            }
        });
    }

    /// <summary>Invoke a function in the python environment</summary>
    /// <typeparam name="T">The expected return type of the function</typeparam>
    /// <param name="func"></param>
    /// <returns></returns>
    [DebuggerStepThrough]
    public T? Invoke<T>(Func<PyModule?, T?> func)
    {
        try
        {
            using (Py.GIL())
                return func(GetScope());
        }
        catch (Exception ex)
        {
            _logger.Error(ex);

            if (ex is PythonException pyex)
                _logger.Debug(pyex.GetPythonStackTrace());

            throw;
        }
    }

    [DebuggerStepThrough]
    public async Task<T?> InvokeAsync<T>(Func<PyModule?, T?> func)
    {
        return await Task.Run(() =>
            {
                using (Py.GIL())
                    return func(GetScope());
            })
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // write all exceptions to the log
                    foreach (var ex in t.Exception.InnerExceptions)
                    {
                        _logger.Error(ex);
                        if (ex is PythonException pyex)
                            _logger.Debug(pyex.GetPythonStackTrace());
                    }

                    // we have to re-throw here otherwise the original exception will be swallowed (we are awaiting after all)
                    throw t.Exception;
                }

                return t.Result;
            });
    }

    /// <summary>Invoke a function in the python environment</summary>
    /// <typeparam name="T">The expected return type of the function</typeparam>
    /// <param name="func"></param>
    /// <returns></returns>
    [DebuggerStepThrough]
    public async Task<T?> InvokeAsync<T>(Func<PyModule?, Task<T?>> func)
    {
        return await Task.Run(() =>
            {
                using (Py.GIL())
                    return func(GetScope()).GetAwaiter().GetResult();
            })
            .ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // write all exceptions to the log
                    foreach (var ex in t.Exception.InnerExceptions)
                    {
                        _logger.Error(ex);
                        if (ex is PythonException pyex)
                            _logger.Debug(pyex.GetPythonStackTrace());
                    }

                    // we have to re-throw here otherwise the original exception will be swallowed (we are awaiting after all)
                    throw t.Exception;
                }

                return t.Result;
            });
    }

    #endregion

    /// <summary>
    /// Does not shut Python down; only the dedicated thread is disposed.
    /// </summary>
    public void Dispose()
    {
        GC.SuppressFinalize(this);

        _pythonAsyncThread?.Dispose();
    }
}
