/*
 * Registers navigation, singleton window managers, JSON-backed settings, package and update
 * services, and a transient EF Core context on top of the base container. Configure then migrates
 * the database, subscribes to shutdown requests, repairs the update URL, records the running build
 * as an installed package, and navigates home. OnStart logs the environment and, if the updater
 * process is running, asks it over a named pipe whether an installation is in progress, exiting at
 * once if so. OnLaunch preloads the diagram templates in a throwaway window and reports installer
 * status. OnExit publishes ShuttingDown.
 */
using Config.Net;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using Rbpac.Packaging;
using Rbpac.Protocol;
using JaldeVia.Core.Events;
using JaldeVia.Core.IO;
using JaldeVia.Core.Settings;
using JaldeVia.Core.Util;
using JaldeVia.UI.Core.Services;
using JaldeVia.UI.WPF.Common;
using JaldeVia.UI.WPF.Common.Controls.Notifications;
using RICBox.Core;
using RICBox.Events;
using RICBox.Services;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Diagrams;
using RICBox.UI.WPF.Diagrams.ViewModels;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Database;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using RICBox.ViewModels;
using RICBox.ViewModels.Updater;
using Semver;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace RICBox;

#pragma warning disable S101
/// <summary>
/// RootViewModel is the root type for the base bootstrapper. ShutdownApp events reach Handle once
/// Configure has subscribed this instance.
/// </summary>
public class Bootstrapper : RICBoxBootstrapper<RootViewModel>,
#pragma warning restore S101
    IHandleEvent<ShutdownApp>
{
    protected override IEnumerable<Assembly> GetUiAssemblies()
    {
        return GetUiAssembliesInternal();
    }

    protected override void ConfigureIoC(IServiceCollection services)
    {
        base.ConfigureIoC(services);
        ConfigureIoCInternal(services);
    }

    /// <summary>
    /// Lazily yields two assemblies: this one and the one defining DiagramControlEx.
    /// </summary>
    internal static IEnumerable<Assembly> GetUiAssembliesInternal()
    {
        yield return typeof(Bootstrapper).Assembly;
        yield return typeof(DiagramControlEx).Assembly;
    }

    /// <summary>
    /// Runs after base.ConfigureIoC, so for a service type registered in both places, a
    /// single-service resolve returns the registration made here.
    /// </summary>
    internal static void ConfigureIoCInternal(IServiceCollection services)
    {
        services.AddSingleton<NavigationController>();
        // Resolves the interface to the same singleton. Configure sets Delegate on the concrete
        // type, and that setting is then seen by every INavigationController consumer.
        services.AddSingleton<INavigationController>(s => s.GetRequiredService<NavigationController>());
        services.AddSingleton<ISingletonWindowManager<AboutViewModel>, SingletonWindowManager<AboutViewModel>>();
        services.AddSingleton<ISingletonWindowManager<LogViewModel>, SingletonWindowManager<LogViewModel>>();
        services.AddSingleton<ISingletonWindowManager<CliViewModel>, SingletonWindowManager<CliViewModel>>();
        services.AddSingleton<ISingletonWindowManager<StatusMonitorViewModel>, SingletonWindowManager<StatusMonitorViewModel>>();
        services.AddSingleton<ISingletonWindowManager<ConfigureConnectionViewModel>, SingletonWindowManager<ConfigureConnectionViewModel>>();
        services.AddSingleton<ISingletonWindowManager<ImportProductKeyViewModel>, SingletonWindowManager<ImportProductKeyViewModel>>();
        services.AddSingleton<ISingletonWindowManager<ConfigurationManagerViewModel>, SingletonWindowManager<ConfigurationManagerViewModel>>();
        services.AddSingleton<ISingletonWindowManager<UpdaterContainerViewModel>, SingletonWindowManager<UpdaterContainerViewModel>>();
        services.AddSingleton<ISingletonWindowManager<UpdaterSettingsViewModel>, SingletonWindowManager<UpdaterSettingsViewModel>>();
        services.AddSingleton<ISingletonWindowManager<DownloadProgressViewModel>, SingletonWindowManager<DownloadProgressViewModel>>();
        services.AddSingleton<ISingletonWindowManager<ExportWriteAllViewModel>, SingletonWindowManager<ExportWriteAllViewModel>>();
        services.AddSingleton<IRecentFilesService, RecentFilesService>();
        // The factory runs once, on first resolve. From then on, every consumer shares one
        // settings object backed by settings.json.
        services.AddSingleton<IRICBoxSettings>(s => InitializeSettings(s.GetRequiredService<IFileSystem>()));

        // Returns the same settings instance under its recent-files interface, not a second copy.
        services.AddSingleton<IRecentFileSettings>(s => s.GetRequiredService<IRICBoxSettings>());

        services.AddTransient<IPublicKeyProvider, PublicKeyProvider>();
        services.AddSingleton<IPackageInstallerService, PackageInstallerService>();
        services.AddTransient<IProductKeys, ProductKeys>();
        services.AddTransient<IPackageService, PackageService>();
        services.AddSingleton<INotificationMessageManager, NotificationMessageManager>();

        // Reads UpdateServerUrl each time the Func is invoked. A changed URL therefore applies to
        // the next client created, and a null URL falls back to the default.
        services.AddTransient<Func<IRbpacClient>>(s => () =>
        {
            var serverUrl = s.GetRequiredService<IRICBoxSettings>().UpdateServerUrl ?? Constants.DefaultRbpacUrl;
            return new RbpacClient(serverUrl, null);
        });

        // Transient, as the transient PackageService that takes it: each service gets its own context.
        services.AddDbContext<RICBoxDbContext>(RICBoxDbContextFactory.ConfigureDatabase, ServiceLifetime.Transient);

    }

    protected override void Configure()
    {
        base.Configure();

        // The transient context is resolved inside a scope so that disposing the scope disposes it
        // after Migrate.
        using (var scope = ServiceProvider.GetRequiredService<IServiceScopeFactory>().CreateScope())
        {
            // Applies pending migrations before EnsureRICBoxInPackageDb queries Packages below.
            scope.ServiceProvider.GetRequiredService<RICBoxDbContext>().Database.Migrate();
        }

        ServiceProvider.GetRequiredService<IEventAgg>().Subscribe(this);
        // After this call the stored URL is always an absolute http or https URL.
        SetDefaultUpdateUrl();

        EnsureRICBoxInPackageDb();

        // Startup navigation
        var navigationController = ServiceProvider.GetRequiredService<NavigationController>();
        // Delegate must be set before NavigateToHome, which navigates through it.
        navigationController.Delegate = RootViewModel;
        navigationController.NavigateToHome();
    }

    protected override void OnLaunch()
    {
        // Runs after Launch has shown the main window, so closing the preload window never
        // closes the last window.
        PreloadDiagramResources();
        base.OnLaunch();

        // Runs after base.OnLaunch, once the main window is up.
        ServiceProvider.GetRequiredService<IPackageInstallerService>().NotifyAndClearInstallerStatus();
    }

    private static IRICBoxSettings InitializeSettings(IFileSystem fileSystem)
    {
        const string file_name = "settings.json";
        var path = fileSystem.Path.Join(DefaultPaths.RICBoxDataPath, file_name);

        // Seeds an empty JSON object so the JSON file exists before Config.Net opens it, in the
        // data folder, which is created first.
        fileSystem.Directory.CreateDirectory(DefaultPaths.RICBoxDataPath);
        // An existing file is left untouched, so saved settings survive restarts.
        if (!fileSystem.File.Exists(path))
        {
            fileSystem.File.WriteAllText(path, "{}");
        }

        var settings = new ConfigurationBuilder<IRICBoxSettings>().UseJsonFile(path).Build();

        // Arguments are lowercased and trimmed, so "--IGNORE-Manual-Rbpkg-Signature " still
        // matches. The flag is assigned on every start, so launching without it sets the setting
        // to false.
        var args = Environment.GetCommandLineArgs().Select(x => x.ToLowerInvariant().Trim()).ToArray();
        settings.IgnoreManualRbpkgSignature = args.Contains("--ignore-manual-rbpkg-signature");

        return settings;
    }

    private void SetDefaultUpdateUrl()
    {
        var settings = ServiceProvider.GetRequiredService<IRICBoxSettings>();

        bool valid =
            Uri.TryCreate(settings.UpdateServerUrl, UriKind.Absolute, out var res)
            && (res.Scheme == Uri.UriSchemeHttp || res.Scheme == Uri.UriSchemeHttps);

        if (string.IsNullOrWhiteSpace(settings.UpdateServerUrl) || !valid)
        {
            settings.UpdateServerUrl = Constants.DefaultRbpacUrl;
        }
    }

    [ExcludeFromCodeCoverage]
    private void EnsureRICBoxInPackageDb()
    {
        var db = ServiceProvider.GetRequiredService<RICBoxDbContext>();
        // Uses the process bitness, not the OS bitness, so a 32-bit process on 64-bit Windows
        // records x86.
        var currentArch = Environment.Is64BitProcess ? Architecture.x64 : Architecture.x86;
        var package = db.Packages.Where(x => x.Id == "RICBox").Where(x => x.Architecture == currentArch).FirstOrDefault();

        // A row with this id and architecture stops here, even if its Version differs from the
        // running build.
        if (package is not null) return;

        // The product version is parsed with SemVersionStyles.Any, so non-strict forms such as
        // "1.2" are accepted.
        var version = SemVersion.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion, SemVersionStyles.Any);
        package = new Package
        {
            Id = "RICBox",
            Version = version,
            Architecture = currentArch,
            QueuedUtc = DateTime.UtcNow,
            State = PackageState.Installed,
        };
        db.Packages.Add(package);
        db.SaveChanges();
    }

    protected override void OnStart()
    {
        base.OnStart();

        // Host and process bitness are logged separately because a 32-bit process can run on a
        // 64-bit OS.
        var host_arch = Environment.Is64BitOperatingSystem ? "x64" : "x86";
        var procArch = Environment.Is64BitProcess ? "x64" : "x86";

        // The "s" format gives a sortable timestamp such as 2000-01-31T13:45:00.
        Logger.Info($"RICBox started at {DateTime.UtcNow.ToString("s")}");
        Logger.Info($"RICBox Version: {FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion}");
        Logger.Info($"RICBox Arch: {procArch}");
        Logger.Info($"Host Arch: {host_arch}");

        // Avoid waiting while running RICBox tests
        if (!UnitTestDetector.IsInUnitTest && Process.GetProcessesByName(PackageInstallerService.UpdaterProcessName).Length > 0)
        {
            // Waiting is required so the application doesn't start up while an update is running
            Task.Run(async () =>
            {
                try
                {
                    // This runs on a pool thread, and the Wait that follows blocks startup until
                    // the check finishes.
                    using var client = new PipeClient<IRbpkgInstaller>(new NetJsonPipeSerializer(), "ricbox.updater.pipe");
                    // The three-second timeout bounds only ConnectAsync. InvokeAsync is passed the
                    // default token.
                    using var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(3));

                    await client.ConnectAsync(timeoutCts.Token);

                    if (await client.InvokeAsync(x => x.InstallationInProgress(), default))
                    {
                        MessageBox.Show(
                            "RICBox is being updated. Wait until updates are complete and try again.",
                            "RICBox Updates",
                            MessageBoxButton.OK, 
                            MessageBoxImage.Error);
                        // FailFast ends the process immediately. No finally blocks or exit
                        // handlers run, so OnExit does not publish ShuttingDown.
                        Environment.FailFast("RICBox is updating");
                    }
                }
                catch (OperationCanceledException)
                {
                    // Only the connect timeout is handled, and startup continues after it. Any
                    // other exception surfaces from Wait wrapped in an AggregateException.
                    Logger.Warn("Timed out connecting to the updater pipe to get the recent update results.");
                }
            }).Wait();
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Published before base.OnExit, so subscribers act before base shutdown handling.
        ServiceProvider.GetRequiredService<IEventAgg>().Publish(new ShuttingDown());
        base.OnExit(e);
    }

    [ExcludeFromCodeCoverage]
    public void Handle(ShutdownApp e)
    {
        // Under unit tests the event is ignored, so the test host keeps running.
        if (!UnitTestDetector.IsInUnitTest)
        {
            Application.Shutdown();
        }
    }

    /// <summary>
    /// Preloads the diagram XAML resources to reduce first-render time for the DevExpress diagram control.
    /// </summary>
    private void PreloadDiagramResources()
    {
        if (UnitTestDetector.IsInUnitTest) return;

        // The factory returns a new view model used only for the preload.
        var vm = ServiceProvider.GetRequiredService<Func<DiagramViewModel>>()();
        // A minimal serialized diagram with one fill-mode root item and a 400x300 page gives the
        // control something to render.
        vm.DiagramXml = "<XtraSerializer version=\"21.2.7.0\">\r\n    <Items>\r\n    <Item1 ItemKind=\"DiagramRootEx\" CanvasSizeMode=\"Fill\" PageSize=\"400,300\">\r\n    </Item1>\r\n    </Items>\r\n</XtraSerializer>";

        // Zero size, no chrome, no taskbar entry and no activation keep the window invisible and
        // stop it from taking focus.
        var preloadWindow = new DiagramPreloadWindow()
        {
            Width = 0,
            Height = 0,
            WindowStyle = WindowStyle.None,
            ShowInTaskbar = false,
            ShowActivated = false,
            ResizeMode = ResizeMode.NoResize,
            DataContext = vm,
        };

        preloadWindow.Show();
        // The window is closed straight after Show and is not kept.
        preloadWindow.Close();
    }
}
