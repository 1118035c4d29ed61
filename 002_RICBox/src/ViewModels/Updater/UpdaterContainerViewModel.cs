using Humanizer;
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using RICBox.Events;
using RICBox.Services;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Rbpac.Protocol.Models;
using Rbpac.Packaging;
using Rbpac.Protocol;
using Semver;
using Stylet;
using System.IO.Compression;
using System.Text;
using static RICBox.ViewModels.Updater.UpdaterContainerViewModel;
using Architecture = Rbpac.Packaging.Architecture;

namespace RICBox.ViewModels.Updater;

/// <summary>
/// Main wrapper screen which contains the update UI.
/// </summary>
/// <param name="ioDialog">The service responsible for yielding io dialogs.</param>
/// <param name="messageBox">Handles alerting users to lifecycle events.</param>
/// <param name="packageInstaller">Service delegated to install packages.</param>
/// <param name="packageService">Handles access to package database.</param>
/// <param name="eventAggregator">The event aggregator managing event subscriptions and publishing events.</param>
/// <param name="rbpacClientFactory">Rbpac client factory.</param>
/// <param name="searchPage">The search page factory.</param>
/// <param name="installedPage">The installed page factory.</param>
public class UpdaterContainerViewModel(
    IIODialogService ioDialog,
    IMessageBoxService messageBox,
    IPackageInstallerService packageInstaller,
    IPackageService packageService,
    IEventAgg eventAggregator,
    Func<IRbpacClient> rbpacClientFactory,
    Func<SearchPageViewModel> searchPage,
    Func<InstalledPageViewModel> installedPage
) : Conductor<IScreen>.Collection.OneActive,
    IHandleEvent<UpdaterCheckCompatibility>
{
    private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

    private bool _isBusy;

    /// <inheritdoc/>
    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        var search = searchPage();
        // Set before the page is added to Items, so the query is already in place when the
        // conductor activates the page.
        search.SearchQuery = SearchQueryOnActivation;

        Items.AddRange([search, installedPage()]);

        // The search page is always first; SearchPage relies on it being at index 0.
        ActiveItem = Items.First();
    }

    /// <inheritdoc/>
    protected override void OnActivate()
    {
        base.OnActivate();

        // Subscribing only while active means compatibility events are ignored while this screen
        // is hidden.
        eventAggregator.Subscribe(this);
    }

    /// <inheritdoc/>
    protected override void OnDeactivate()
    {
        base.OnDeactivate();

        eventAggregator.Unsubscribe(this);
    }

    /// <inheritdoc/>
    public void Handle(UpdaterCheckCompatibility e)
    {
        // Compatibility of the selected search result may have changed, so the install button's
        // guard is re-evaluated.
        NotifyOfPropertyChange(nameof(CanOnlineInstall));
    }

    /// <summary>
    /// Notifies the installer to install all packages.
    /// </summary>
    public void InstallNow()
    {
        // With nothing queued there is nothing to install, so no prompt is shown.
        if (!packageService.QueuedPackages.Any())
        {
            return;
        }

        if (messageBox.ShowQuestion("Do you want to close RICBox and install updates now?", "Install Updates"))
        {
            packageInstaller.InstallNow();
        }
    }

    /// <summary>
    /// Manually install one or more packages from the local file system.
    /// </summary>
    public async Task ManualInstall()
    {
        var packagePaths = ioDialog.ShowOpenMultipleDialog("Select Packages to Install", "RICBox Packages (*.rbpkg) | *.rbpkg");

        if (packagePaths == null || packagePaths.Length == 0)
        {
            return;
        }

        // A RICBox package among the selected files is checked first, because installing it may
        // break plugins that are already installed.
        var ricBoxRbspec = await TryGetRICBoxRbspec(packagePaths);
        if (ricBoxRbspec != null)
        {
            // A false result means the user declined, so nothing is checked or queued.
            if (!await CheckForInstalledPluginsThatBecomeIncompatible(ricBoxRbspec.Metadata.Id,
                ricBoxRbspec.Metadata.Version))
            {
                return;
            }
        }

        var incompatiblePackages = await CheckIfPackagesAreCompatibleWithRICBox(packagePaths);

        // One incompatible file blocks the whole selection; none of the files are queued.
        if (incompatiblePackages.Count > 0)
        {
            var notCompatibleMsg = new StringBuilder();
            notCompatibleMsg.Append("package".ToQuantity(incompatiblePackages.Count));
            notCompatibleMsg.Append(' ');
            // With ShowQuantityAs.None only the word is inflected, giving "1 package is" or "2
            // packages are".
            notCompatibleMsg.Append("are".ToQuantity(incompatiblePackages.Count, ShowQuantityAs.None));
            notCompatibleMsg.Append(' ');
            notCompatibleMsg.Append($"incompatible with RICBox");
            notCompatibleMsg.Append(' ');
            notCompatibleMsg.Append(UpdaterHelpers.RICBoxVersion.WithoutMetadata());
            notCompatibleMsg.Append(' ');
            notCompatibleMsg.AppendLine("and cannot be installed.");
            notCompatibleMsg.AppendLine();

            foreach (var item in incompatiblePackages)
            {
                _logger.Warn("{Id} requires RICBox {VersionRange}", item.Id, item.VersionRange);
                notCompatibleMsg.AppendLine($"{item.Id} requires RICBox {item.VersionRange}");
            }

            messageBox.ShowAlert(notCompatibleMsg.ToString(), $"Incompatible {"Package".ToQuantity(incompatiblePackages.Count, ShowQuantityAs.None)}");

            return;
        }

        var message = "Updates will be installed after all RICBox instances are closed." + System.Environment.NewLine
                    + "Do you want to close RICBox and install updates now?";

        // The question is asked before queuing, but the answer is only acted on once queuing
        // succeeds.
        var installNow = messageBox.ShowQuestion(message, "Install Updates");

        try
        {
            await packageInstaller.EnqueueLocalPackageAsync(packagePaths);

            if (installNow)
            {
                packageInstaller.InstallNow();
            }
        }
        catch (RbpkgException ex) when (ex.Message.Contains("Package verification failed"))
        {
            HandlePackageVerificationException(ex);
        }
        finally
        {
            // Raised even when queuing throws, so the queued summary always matches the service.
            NotifyOfPropertyChange(() => QueuedPackagesMessage);
            NotifyOfPropertyChange(() => QueuedPackagesCount);
        }
    }

    /// <summary>
    /// Online install a package.
    /// </summary>
    public async Task OnlineInstall(PackageViewModel package)
    {
        if (package == null)
        {
            return;
        }
        else if (!package.CompatibleWithInstalledRICBox)
        {
            _logger.Warn("{Id} is not compatible with the installed version of RICBox {RICBoxVersion}", package.Id, UpdaterHelpers.RICBoxVersion.WithoutMetadata());
            return;
        }

        try
        {
            IsBusy = true;

            // True means continue and false means the user declined.
            var shouldContinue = await CheckForInstalledPluginsThatBecomeIncompatible(package.Id, package.Version);
            if (!shouldContinue)
            {
                return;
            }

            // SelectedVersion is the one queued, while the compatibility check above used
            // package.Version.
            await packageInstaller.EnqueueOnlinePackageAsync(package.Id, package.SelectedVersion, package.Architecture);
        }
        catch (RbpkgException ex) when (ex.Message.Contains("Package verification failed"))
        {
            HandlePackageVerificationException(ex);
        }
        catch (OperationCanceledException)
        {
            _logger.Info("Online install canceled");
        }
        finally
        {
            NotifyOfPropertyChange(() => QueuedPackagesMessage);
            NotifyOfPropertyChange(() => QueuedPackagesCount);
            // Cleared in finally so a failure or cancellation never leaves the window busy.
            IsBusy = false;
        }
    }
    /// <summary>
    /// Handles the case where it is determined the packages are invalid during verification.
    /// </summary>
    private void HandlePackageVerificationException(RbpkgException exception)
    {
        if (exception.Data.Contains("packages"))
        {
            // The cast yields null if the entry is not an IEnumerable<string>, and the following
            // lines assume it is.
            var list = exception.Data["packages"] as IEnumerable<string>;
            // The list is enumerated twice, once here for the count and once by the join below.
            var pluralized = list!.Count() > 1 ? "s" : string.Empty;
            var packages = string.Join(System.Environment.NewLine, list);
            messageBox.ShowError($"Package{pluralized} failed verification and cannot be installed:{System.Environment.NewLine}{packages}", $"Invalid Package{pluralized}");
        }
        else
        {
            messageBox.ShowError("One or more packages failed verification and cannot be installed.", "Invalid Package");
        }
    }

    /// <summary>
    /// Checks whether the given packages are compatible with the current RICBox version.
    /// </summary>
    private async Task<List<IncompatiblePackage>> CheckIfPackagesAreCompatibleWithRICBox(string[] packagePaths)
    {
        var incompatiblePackageIds = new List<IncompatiblePackage>();

        try
        {
            foreach (var path in packagePaths)
            {
                var manifest = await TryReadRbspec(path);
                if (manifest is not null)
                {
                    // Only the first dependency named "RICBox" is considered, and a package
                    // without one counts as compatible.
                    var depRange = manifest.Metadata.Dependencies
                        .FirstOrDefault(x => x.Id == "RICBox")?.VersionRange;

                    if (depRange is not null)
                    {
                        // Prerelease and metadata are stripped from the running version, so for
                        // example 2.1.0-beta.3 is tested as 2.1.0. Loose parsing accepts relaxed
                        // range syntax.
                        if (!UpdaterHelpers.RICBoxVersion.WithoutPrereleaseOrMetadata()
                            .Satisfies(depRange, SemVersionRangeOptions.Loose | SemVersionRangeOptions.IncludeAllPrerelease))
                        {
                            incompatiblePackageIds.Add(new(manifest.Metadata.Id, depRange));
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.Error("Error verifying package compatibility with RICBox");
            _logger.Debug(ex);
            // Rethrown after logging, so a single unreadable file aborts ManualInstall.
            throw;
        }

        return incompatiblePackageIds;
    }

    /// <summary>
    /// Tries to read the rbspec file from the given packagePath using its .Net representation.
    /// </summary>
    private async Task<Rbspec?> TryReadRbspec(string packagePath)
    {
        // This throws if the file is missing or is not a zip archive; only a missing .rbspec entry
        // gives null.
        using var fstream = new FileStream(packagePath, FileMode.Open, FileAccess.Read);
        using var zipStream = new ZipArchive(fstream!, ZipArchiveMode.Read);
        // Only the first entry ending in .rbspec is used, at any folder depth.
        var entry = zipStream!.Entries.FirstOrDefault(x => x.Name.EndsWith(".rbspec"));

        if (entry is null)
        {
            _logger.Warn("Rbpkg {PackagePath} contains no .rbspec", packagePath);
            return null;
        }

        using var memStream = new MemoryStream();

        using var rbspecStream = entry.Open();
        // Buffered in memory so the serializer reads from a seekable stream that is independent of
        // the zip entry.
        rbspecStream.CopyTo(memStream);

        // The stream position is at the end after CopyTo; ReadAsync rewinds it before reading.
        return await new RbspecSerializer().ReadAsync(memStream);
    }

    /// <summary>
    /// Gets the installer ricbox package rbspec if it exists.
    /// </summary>
    private async Task<Rbspec?> TryGetRICBoxRbspec(IEnumerable<string> packagePaths)
    {
        // Each file is opened and parsed again later by the compatibility check, so every package
        // is read twice.
        foreach (var path in packagePaths)
        {
            var manifest = await TryReadRbspec(path);
            // The first package whose id is "RICBox" wins; any later ones are ignored.
            if (manifest?.Metadata.Id == "RICBox")
            {
                return manifest;
            }
        }

        return null;
    }

    /// <summary>
    /// Checks for installed plugins that become incompatible with the new ricbox version.
    /// </summary>
    /// <returns>True if the install should continue, false if it was cancelled.</returns>
    private async Task<bool> CheckForInstalledPluginsThatBecomeIncompatible(string id, SemVersion version)
    {
        if (!packageService.InstalledPackages.Any())
        {
            return true;
        }

        // Only an update of the main program can break installed plugins; other packages pass
        // straight through.
        if (id != "RICBox")
        {
            return true;
        }

        try
        {
            var incompatiblePlugins = await GetPluginsThatAreIncompatibleWithNewRICBoxVersion(version);
            if (incompatiblePlugins.Count > 0)
            {
                var message = new StringBuilder();
                message.Append("installed plugins".ToQuantity(incompatiblePlugins.Count));
                message.Append(' ');
                message.Append("will be incompatible when you install RICBox");
                message.Append(' ');
                message.Append(version.WithoutMetadata());
                message.Append('.');
                message.AppendLine();
                message.AppendLine();

                foreach (var plugin in incompatiblePlugins)
                {
                    var dependency = plugin.Dependencies.First(d => d.Id == "RICBox");
                    _logger.Warn("{Id} {PluginVersion} is incompatible with RICBox {RICBoxVersion} and requires {RICBoxRequiredVersionRange}",
                        plugin.Id,
                        plugin.Version.WithoutMetadata(),
                        version.WithoutMetadata(),
                        dependency.VersionRange);

                    message.AppendLine($"{plugin.Id}");
                }

                message.AppendLine();
                message.AppendLine($"If you install RICBox {version.WithoutMetadata()} you must manually install a compatible plugin version.");
                message.AppendLine($"Do you want to continue and install RICBox {version.WithoutMetadata()}?");

                // The user's answer becomes the result: true continues the install and false
                // cancels it.
                return messageBox.ShowQuestion(message.ToString(), $"Incompatible {"Plugins".ToQuantity(incompatiblePlugins.Count, ShowQuantityAs.None)}");
            }
        }
        catch (Exception ex)
        {
            // If the check itself fails, the user can still choose to proceed, after a more
            // general warning.
            _logger.Warn(ex);

            var continueMessage = new StringBuilder();
            continueMessage.AppendLine($"Installing RICBox {version.WithoutMetadata()} may make installed plugins incompatible.");
            continueMessage.AppendLine($"If an installed plugin becomes incompatible you must install RICBox {UpdaterHelpers.RICBoxVersion.WithoutMetadata()} to use it again.");
            continueMessage.AppendLine();
            continueMessage.AppendLine($"If you install RICBox {version.WithoutMetadata()} you must manually install a compatible plugin version.");
            continueMessage.AppendLine($"Do you want to continue and install RICBox {version.WithoutMetadata()}?");

            return messageBox.ShowQuestion(continueMessage.ToString(), "Incompatible Plugin Check Failed");
        }

        return true;
    }

    /// <summary>Gets the plugins that are incompatible with new ricbox version.</summary>
    internal async Task<List<MetadataResult>> GetPluginsThatAreIncompatibleWithNewRICBoxVersion(SemVersion newRicboxVersion)
    {
        var args = packageService.InstalledPackages
            .Select(p => new PackageTriple(p.Id, p.Version, p.Architecture))
            .ToList();

        var tasks = new List<Task<MetadataResult?>>(args.Count);

        foreach (var (id, version, arch) in args)
        {
            // A separate client is created for each request so that the lookups can run
            // concurrently.
            var client = rbpacClientFactory();
            var task = client.GetMetadataAsync(id, version, arch);
            tasks.Add(task);
        }

        // Faults are observed below rather than thrown here; a failed lookup just drops that
        // plugin from the result.
        await Task.WhenAll(tasks).ContinueWith(_ => { });

        var incompatiblePlugins = tasks
            .Where(t => t.IsCompletedSuccessfully)
            .Select(t => t.Result)
            .Where(meta => meta is not null)
            .ToList()
            .Where(meta => meta!.Dependencies
                .Where(dep => dep.Id == "RICBox")
                .Where(dep => !newRicboxVersion.WithoutPrereleaseOrMetadata().Satisfies(dep.VersionRange, SemVersionRangeOptions.Loose | SemVersionRangeOptions.IncludeAllPrerelease))
                .Any())
            .ToList();

        return incompatiblePlugins!;
    }

    /// <summary>
    /// Whether the selected package is compatible with the installed version of RICBox.
    /// This is used to prevent online install if the currently selected package is incompatible.
    /// </summary>
    public bool CanOnlineInstall => SearchPage?.ActiveItem?.CompatibleWithInstalledRICBox == true;

    /// <summary>
    /// Whether the window is currently busy performing some kind of work.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        set => SetAndNotify(ref _isBusy, value);
    }

    /// <summary>
    /// The search query to show if specified.
    /// </summary>
    public string? SearchQueryOnActivation { get; set; }

    /// <summary>
    /// Number of queued packages to install on next exit.
    /// </summary>
    public int QueuedPackagesCount => packageService.QueuedPackages.Count();

    /// <summary>
    /// A message showing queued packages to install or empty
    /// if there are none.
    /// </summary>
    public string QueuedPackagesMessage
    {
        get
        {
            // Null-safe here but not in QueuedPackagesCount or InstallNow.
            var count = packageService.QueuedPackages?.Count() ?? 0;

            if (count > 0)
            {
                var pluralized = count > 1 ? "s" : string.Empty;
                return $"{count} package{pluralized} to install on exit";
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// The search page.
    /// </summary>
    public SearchPageViewModel? SearchPage => Items.Count > 0 ? Items[0].As<SearchPageViewModel>() : null;

    /// <summary>Handles reporting plugin incompatibility issues.</summary>
    private record IncompatiblePackage(string Id, string VersionRange);

    /// <summary>
    /// A datatype to compress a package identifier, version, and architecture into a single type.
    /// </summary>
    private record PackageTriple(string Id, SemVersion Version, Architecture Architecture);
}
