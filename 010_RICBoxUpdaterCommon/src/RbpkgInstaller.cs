using Cake.Core;
using Cake.Frosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using Rbpac.Packaging;
using Rbpac.Packaging.Crypto;
using JaldeVia.Core;
using JaldeVia.Core.IO;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Semver;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Threading;
using System.Threading.Tasks;
using Logger = NLog.Logger;
using LogManager = NLog.LogManager;

namespace RICBox.Updater.Common;

[ExcludeFromCodeCoverage]
public class RbpkgInstaller : IRbpkgInstaller
{
    public enum ExitCode
    {
        Ok = 0,
        RbpkgNotFound = 10,
        BadSignature = 20,
        NoEntryPoint = 30,
        InstallFailed = 40,
        Error = 999,
    }
    
    public const string PipeName = "ricbox.updater.pipe";
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    
    private readonly IPackageService _packageService;
    private string? _previouslyRunningRICBoxPath;
    private bool _installationInProgress;

    /// <summary>
    /// For invoking in host process, such as app that launches Update.exe to do async rbpkg installation in the background.
    /// </summary>
    public Action<string> StatusCallback { get; set; } = _ => { };

    public bool IsRunning { get; private set; }

    public RbpkgInstaller(IPackageService packageService)
    {
        _packageService = packageService;
    }
      
    public void Start(RbpkgInstallerOptions options)
    {
        IsRunning = true;

        // IsRunning is cleared by the continuation whether StartImpl returns normally or throws.
        Task.Run(() => StartImpl(options)).ContinueWith((_) => IsRunning = false);
    }
    
    /// <summary>
    /// Update exe process entry point.
    /// </summary>
    private void StartImpl(RbpkgInstallerOptions options)
    {
        if (options.WaitForRICBoxToExit)
        {
            // If the tool does not close within the timeout, nothing is installed and the queue is
            // left unchanged. The tool is not restarted either.
            if (!WaitForRICBoxToExit(options.WaitTimeoutTimeSpan))
                return;
        }

        _installationInProgress = true;

        // Ordering by QueuedUtc installs packages in the order they were queued. ToList fixes the
        // set up front, because each iteration changes package states in the same table.
        List<Package> queuedPackages = _packageService.QueuedPackages.OrderBy(x => x.QueuedUtc).ToList();
        
        foreach ((var package, var i) in queuedPackages.Select((p, i) => (p, i)))
        {
            ExitCode returnCode = ExitCode.Ok;
            string errorMessage = string.Empty;
            
            StatusCallback($"Installing {package.Id}-{package.Version} ({i + 1}/{queuedPackages.Count})");
            try
            {
                if (!File.Exists(package.RbpkgPath))
                    throw new FileNotFoundException("Rbpkg not found", package.RbpkgPath);

                // verify that package is signed by a trusted party
                if (options.VerifyPackageSignatures && !VerifySignature(package.RbpkgPath, options.PublicKeys))
                {
                    var rbpkgName = Path.GetFileNameWithoutExtension(package.RbpkgPath);
                    returnCode = ExitCode.BadSignature;
                    errorMessage = $"{rbpkgName} signature verification failed";
                }
                else
                {
                    returnCode = InstallUpdate(package.RbpkgPath);
                }
            }
            catch (FileNotFoundException fnfe)
            {
                returnCode = ExitCode.RbpkgNotFound;
                errorMessage = fnfe.Message;
                Logger.Error(fnfe, errorMessage);
            }
            catch (Exception e)
            {
                returnCode = ExitCode.Error;
                errorMessage = e.Message;
                Logger.Error(e, "Unhandled exception installing {RbpkgPath}", package.RbpkgPath);
            }

            if (returnCode == ExitCode.Ok)
            {
                // Success only moves Queued to Pending; FinalizeInstall, not called here, is what
                // marks a package Installed.
                _packageService.CompleteInstall(package.Id, package.Architecture);
            }
            else
            {
                _packageService.SetError(package.Id, package.Architecture, errorMessage, (int)returnCode);
            }

            if (returnCode != ExitCode.Ok)
            {
                Logger.Error("Installing {RbpkgPath} failed with exit code {ExitCode}, error message: {ErrorMessage}", package.RbpkgPath, returnCode, errorMessage);
            }
        }
        
        _installationInProgress = false;
        
        if (options.StartRICBoxAfterUpdates)
            StartRICBox();
    }

    public bool InstallationInProgress()
    {
        return _installationInProgress;
    }

    private bool WaitForRICBoxToExit(TimeSpan timeout)
    {
        // Only the first process named RICBox is inspected. Its path is remembered so that
        // StartRICBox can relaunch the same exe.
        var process = Process.GetProcessesByName("RICBox").FirstOrDefault();

        var path = process?.MainModule?.FileName;
        if (!string.IsNullOrEmpty(path))
        {
            _previouslyRunningRICBoxPath = path;
            Logger.Info($"RICBox exe path: {_previouslyRunningRICBoxPath}");
        }

        if (process is not null)
        {
            Logger.Info("RICBox is running, waiting for it to exit");
            var startTime = DateTime.Now;
            TimeSpan elapsed;
            // Polls every 100 ms. If the process exits just as the timeout passes, this can still
            // be reported as a timeout.
            while ((elapsed = DateTime.Now - startTime) < timeout)
            {
                Thread.Sleep(100);
                if (Process.GetProcessesByName("RICBox").FirstOrDefault() is null)
                    break;
            }

            if (elapsed >= timeout)
            {
                Logger.Error("Timed out waiting for RICBox to close");
                return false;
            }
        }

        return true;
    }

    private bool VerifySignature(string rbpkgPath, List<byte[]> publicKeys)
    {
        var signer = new PackageSigner();
        var pubKeyProviders = publicKeys.Select(k => new PublicKeyProvider(k));
        var packageVerifyResult = signer.VerifyPackagesAsync(new[] { rbpkgPath }, pubKeyProviders).GetAwaiter().GetResult();

        // Return success if the list is empty.
        return packageVerifyResult.Count == 0;        
    }

    private void StartRICBox()
    {
        string? ricBoxPath = null;
        if (!string.IsNullOrEmpty(_previouslyRunningRICBoxPath) && File.Exists(_previouslyRunningRICBoxPath))
        {
            ricBoxPath = _previouslyRunningRICBoxPath;
        }
        else
        {
            // Fallback used when no running instance was seen: read the install location from the
            // per-user uninstall entry. If that entry lacks InstallLocation, the path is a bare
            // RICBox.exe, looked up in the working directory.
            using var installedAppsKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall");
            string[]? uninstallKeyNames = installedAppsKey?.GetSubKeyNames();
            if (uninstallKeyNames != null && uninstallKeyNames.Contains("{3A9ADB66-0EC2-4413-B5AE-AB805BA75878}_is1"))
            {
                using var uninstallKey = installedAppsKey!.OpenSubKey(@"{3A9ADB66-0EC2-4413-B5AE-AB805BA75878}_is1");
                ricBoxPath = Path.Join((string)uninstallKey!.GetValue("InstallLocation")!, @"RICBox.exe");
            }
        }

        if (!string.IsNullOrEmpty(ricBoxPath) && File.Exists(ricBoxPath))
        {
            Process.Start(ricBoxPath);
        }
        else
        {
            Logger.Warn("Unable to locate and start RICBox.exe after updates");
        }
    }

    private ExitCode InstallUpdate(string rbpkgPath)
    {
        // Everything is extracted under a temporary directory, which is removed on dispose when
        // this method returns.
        using var tempDir = new TemporaryDirectory();
        
        var packageOutputDirectory = Path.Combine(tempDir.Directory, "package");
        
        // create temp directory for extracted package
        Directory.CreateDirectory(packageOutputDirectory);
        ZipFile.ExtractToDirectory(rbpkgPath, packageOutputDirectory);
        
        // the order these assemblies are searched in is important
        // first, check if RbpacMain exists in the package,
        // then, check runtime assemblies,
        // finally check all the deps of the updater process, which should include dotnet sdk if run when installed
        var assemblyNames = Directory.GetFiles(Path.Combine(packageOutputDirectory, "contents"), "*.dll")
          .Concat(Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll"))
          .Concat(Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "*.dll"))
          .ToList();

        // map file name (w/o ext) -> full paths, because Path.GetFileNameWithoutExtension() is very slow.
        var fileNameToPath = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
        foreach (var p in assemblyNames)
        {
            var fileName = Path.GetFileNameWithoutExtension(p);
            if (!fileNameToPath.TryGetValue(fileName, out var paths))
                fileNameToPath.Add(fileName, paths = new HashSet<string>());
            
            paths.Add(p);
        }
        
        PathAssemblyResolver pathResolver = new(assemblyNames);

        // search through package's bin folder to find RbpacMain type, not strictly
        // required because the package should have been verified we only search non-native
        // assemblies in case other assemblies are present.
        var assemblyPath = string.Empty;
        // Only package DLLs are scanned, and the first one that declares a type named RbpacMain
        // becomes the entry assembly. MetadataLoadContext inspects types without running any
        // package code.
        foreach (var assemblyFile in Directory.GetFiles(Path.Combine(packageOutputDirectory, "contents"), "*.dll"))
        {
            try
            {
                using var metadataLoadContext = new MetadataLoadContext(pathResolver, typeof(object).Assembly.GetName().Name);
                var types = metadataLoadContext.LoadFromAssemblyPath(assemblyFile).GetTypes();
                if (types.Where(x => x.Name == "RbpacMain").FirstOrDefault() is not null)
                {
                    assemblyPath = assemblyFile;
                    break;
                }
            }
            catch (BadImageFormatException e)
            {
                // Native DLLs in the package are expected here and skipped quietly. Other load
                // failures are logged, and the scan moves on to the next file.
                if (e.Message.Contains("This PE image is not a managed executable"))
                {
                    // native assembly, ignore        
                    continue;
                }
                else
                {
                    Logger.Debug($"BadImageFormatException for: {assemblyFile}");
                    Logger.Debug(e);
                }
            }
            catch (FileLoadException e)
            {
                Logger.Debug($"FileLoadException for: {assemblyFile}");
                Logger.Debug(e);
            }
        }
        if (string.IsNullOrEmpty(assemblyPath))
            return ExitCode.NoEntryPoint;

        // A separate load context per package lets it be unloaded afterwards, in the finally
        // block.
        var rbpkgAssemblyLoadContext = new RbpacAssemblyLoadContext(packageOutputDirectory);
        Assembly assembly = rbpkgAssemblyLoadContext.LoadFromAssemblyPath(assemblyPath);
        // Cake's working directory is the process's; it is set back before the temp directory goes.
        var workingDirectory = Directory.GetCurrentDirectory();

        try
        {
            // To setup all the Cake DI shenanigans we need a ton of scaffolding to handle the arguments we need
            int resultCode = new CakeHost()
                .UseContext<RICBoxContext>()
                .UseLifetime<RICBoxUpdaterLifetime>()
                // the working directory needs to contain all the stuff expected by RICBox
                .UseWorkingDirectory(tempDir.Directory)
                .AddAssembly(assembly)
                .ConfigureServices(services =>
                {
                    services.AddTransient<IExecuteShellCommand, ShellCommandExecutor>();
                    services.AddSingleton<IFileSystem, FileSystem>();
                    
                    // Cake's own IConsole registration is replaced by the adapter, so that script
                    // output is also written to NLog.
                    var cakeConsoleService = services.FirstOrDefault(x => x.ServiceType == typeof(IConsole));
                    if (cakeConsoleService is not null)
                        services.Remove(cakeConsoleService);
                    services.AddSingleton<IConsole, CakeConsoleToNLogAdapter>();
                })
                .Run(new[] { "--verbosity", "diagnostic", "--target", "RbpacMain" });

            Logger.Info("Cake exit code: {ExitCode}", resultCode);
            return resultCode == 0 ? ExitCode.Ok : ExitCode.InstallFailed;
        }
        finally
        {
            Directory.SetCurrentDirectory(workingDirectory);
            try
            {
                rbpkgAssemblyLoadContext.Unload();
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }

            // Collecting and waiting for finalizers lets the unloaded context actually release the
            // package assemblies.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }

    /// <summary>
    /// Resolves a package's dependencies by simple name, trying the package DLLs first, then the
    /// runtime DLLs, then the updater's own directory.
    /// </summary>
    private sealed class RbpacAssemblyLoadContext : AssemblyLoadContext
    {
        private readonly Dictionary<string, HashSet<string>> _fileToPaths;
        private readonly string _contentsDirectory;
        
        public RbpacAssemblyLoadContext(string packageOutputDirectory) : base(isCollectible: true)
        {
            _contentsDirectory = Path.Combine(packageOutputDirectory, "contents");
            // create a dictionary of assembly file name to search, this way we can reduce the time it takes to find
            // the appropriate assembly
            var assemblyNames = Directory.GetFiles(Path.Combine(packageOutputDirectory, "contents"), "*.dll")
              .Concat(Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll"))
              // we want this so we include Cake.Frosting in the search
              .Concat(Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "*.dll"))
              .ToList();

            _fileToPaths = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

            foreach (var p in assemblyNames)
            {
                var fileName = Path.GetFileNameWithoutExtension(p);
                if (!_fileToPaths.TryGetValue(fileName, out var paths))
                    _fileToPaths.Add(fileName, paths = new HashSet<string>());
            
                paths.Add(p);
            }
        }

        protected override Assembly? Load(AssemblyName assemblyName)
        {
            Logger.Debug($"Looking for assembly {assemblyName}");

            // find assembly by simple name
            try
            {
                // find assembly by simple name
                if (_fileToPaths.TryGetValue(assemblyName.Name!, out var paths))
                {
                    // find an implementation we can successfully load
                    foreach (var path in paths)
                    {
                        try
                        {
                            Logger.Debug($"Loading assembly {path}");
                            // The package's own DLLs load into this context and are unloaded with it; the
                            // runtime's, the updater's (Cake, RICBox.Updater.Common, RICBox.Core) and any the
                            // updater has loaded already are shared through the default context.
                            return path.StartsWith(_contentsDirectory) && !Default.Assemblies.Any(a => a.GetName().Name == assemblyName.Name)
                                ? LoadFromAssemblyPath(path) : Assembly.LoadFrom(path);
                        }
                        catch (BadImageFormatException e)
                        {
                            if (e.Message.Contains("This PE image is not a managed executable"))
                            {
                                // native assembly, ignore
                                Logger.Debug("Native assembly, ignoring");
                                continue;
                            }
                            else
                            {
                                Logger.Debug($"BadImageFormatException for: {path}");
                                Logger.Debug(e);
                            }
                        }
                        catch (FileLoadException e)
                        {
                            Logger.Debug($"FileLoadException for: {path}");
                            Logger.Debug(e);
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                Logger.Debug($"Cannot find assembly {assemblyName}");
            }

            // leave unknown assemblies unresolved so we can listen to AppDomain.AssemblyResolve
            Logger.Debug($"Unable to find and load {assemblyName}");
            // Returning null hands resolution back to the default context and its Resolving
            // events.
            return null;
        }
    }
}
