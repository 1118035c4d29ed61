/*
 * Lists packages from an update server for the running process's architecture, flags those newer
 * than the installed version, and saves a chosen package version to a file. On first activation it
 * reads the prerelease preference, builds a lookup of installed versions, probes the server with
 * an empty search, and searches only if that probe succeeds. Every server call runs through
 * HandleRbpacExceptions, which keeps IsRbpacAvailable current and absorbs timeout and not-found
 * errors. Searches rebuild the conducted Items collection, and downloads stream to disk while a
 * progress dialog can cancel them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using Rbpac.Packaging;
using Rbpac.Protocol;
using Rbpac.Protocol.Exceptions;
using Rbpac.Protocol.Models;
using JaldeVia.Core;
using RICBox.Updater.Common.Services;
using RICBox.UI.WPF.Core;
using Semver;
using Stylet;

namespace RICBox.ViewModels.Updater;

public class SearchPageViewModel : Conductor<PackageViewModel>.Collection.OneActive
{
    /// <summary>
    /// Keyed by lower-cased id plus architecture, so matches ignore id case; it stays empty until
    /// OnInitialActivate fills it, and until then IsNewerVersionAvailable returns false.
    /// </summary>
    private Dictionary<PackageKey, SemVersion> InstalledPackagesLookup = [];

    private readonly IMessageBoxService _messageBoxService;
    private readonly IIODialogService _ioDialog;
    private readonly INavigationController _navigationController;
    private readonly IFileSystem _filesystem;
    private readonly IPackageService? _packageService;
    private readonly IRICBoxSettings _ricboxSettings;
    private readonly Func<IRbpacClient> _rbpacClientFactory;
    private readonly Func<PackageViewModel> _packageViewModelFactory;

    public SearchPageViewModel(
        IMessageBoxService messageBoxService,
        IIODialogService ioDialog,
        INavigationController navigationController,
        IFileSystem fileSystem,
        IPackageService packageService,
        IRICBoxSettings ricboxSettings,
        Func<IRbpacClient> rbpacClientFactory,
        Func<PackageViewModel> packageViewModelFactory)
    {
        _messageBoxService = messageBoxService;
        _ioDialog = ioDialog;
        _navigationController = navigationController;
        _filesystem = fileSystem;
        _packageService = packageService;
        _ricboxSettings = ricboxSettings;
        _rbpacClientFactory = rbpacClientFactory;
        _packageViewModelFactory = packageViewModelFactory;

        DisplayName = "Search";
    }

    protected override async void OnInitialActivate()
    {
        base.OnInitialActivate();

        // Set without the setter's search; the initial search below uses it.
        SetAndNotify(ref _includePrerelease, _ricboxSettings.SearchAndNotifyPrereleaseVersions, nameof(IncludePrerelease));

        // A null package service yields an empty lookup rather than an exception.
        var installedPackages = _packageService?.InstalledPackages ?? [];
        // ToDictionary throws if two installed packages share an id (ignoring case) and an
        // architecture.
        InstalledPackagesLookup = installedPackages
            .Select(x => new { x.Id, x.Version, x.Architecture })
            .ToDictionary(
                k => new PackageKey(k.Id.ToLowerInvariant(), k.Architecture),
                v => v.Version);

        if (await CheckForRbpacAvailability())
        {
            // Do an initial query to pull in the latest stuff
            await SearchPackages();
        }
    }

    /// <summary>
    /// The probe passes showMessage false, so a timeout or 404 here only clears IsRbpacAvailable
    /// without logging or an alert; the flag set by that call is the result.
    /// </summary>
    private async Task<bool> CheckForRbpacAvailability()
    {
        // Do a quick test request to see if we're able to
        // access the server.
        await HandleRbpacExceptions(async () =>
        {
            var rbpacClient = _rbpacClientFactory();

            await rbpacClient.SearchAsync(string.Empty);
        }, false);

        return IsRbpacAvailable;
    }

    /// <summary>
    /// Success sets IsRbpacAvailable to true; an RbpacException whose message starts with "Timeout"
    /// or contains "404 (NotFound)" sets it to false; any other exception propagates and leaves the
    /// flag as it was.
    /// </summary>
    private async Task HandleRbpacExceptions(Func<Task> func, bool showMessage = true)
    {
        try
        {
            await func();

            IsRbpacAvailable = true;
        }
        catch (RbpacException e) when (e.Message.StartsWith("Timeout") ||
                                       e.Message.Contains("404 (NotFound)"))
        {
            IsRbpacAvailable = false;

            if (showMessage)
            {
                _logger.Error(e);
                ShowServerUnavailableMessageBox();
            }
        }
    }

    private void ShowServerUnavailableMessageBox()
    {
        _messageBoxService.ShowAlert(
            "Update server is unavailable. Check the URL and try again.",
            "Timeout");
    }

    public void OpenUpdaterSettingsDialog()
    {
        _navigationController.OpenUpdaterSettingsDialog();
    }

    public async Task ClearAndSearchQuery()
    {
        SearchQuery = string.Empty;

        await SearchPackages();
    }

    /// <summary>
    /// A 64-bit process gives x64 and anything else gives x86; this value both filters search
    /// results and keys the installed-version lookup.
    /// </summary>
    public Architecture CurrentArchitecture =>
        System.Environment.Is64BitProcess
            ? Architecture.x64
            : Architecture.x86;

    public bool IsRbpacAvailable
    {
        get => _isRbpacAvailable;
        private set => SetAndNotify(ref _isRbpacAvailable, value);
    }
    /// <summary>
    /// Starts true so the page counts as available until the first probe reports otherwise.
    /// </summary>
    private bool _isRbpacAvailable = true;

    public string? SearchQuery
    {
        get => _searchQuery;
        set => SetAndNotify(ref _searchQuery, value);
    }
    private string? _searchQuery;

    public bool IsSearching
    {
        get => _isSearching;
        private set => SetAndNotify(ref _isSearching, value);
    }
    private bool _isSearching;

    public bool IncludePrerelease
    {
        get => _includePrerelease;
        set
        {
            // Only a real change triggers a search; OnInitialActivate sets the field without one.
            if (SetAndNotify(ref _includePrerelease, value))
            {
                // A property setter cannot await, so the search runs detached and its exceptions
                // are not rethrown here.
                SearchPackages().SafeFireAndForget();
            }
        }
    }
    private bool _includePrerelease;

    /// <summary>
    /// Items is cleared before the request, so a failed or absorbed server error leaves an empty
    /// list; the finally block resets IsSearching even when an exception escapes.
    /// </summary>
    public async Task SearchPackages()
    {
        try
        {
            IsSearching = true;

            Items.Clear();

            IReadOnlyList<SearchResult>? results = null;

            await HandleRbpacExceptions(async () =>
            {
                var rbpacClient = _rbpacClientFactory();

                // Asks for at most 200 results starting at offset 0.
                results = await rbpacClient.SearchAsync(
                    SearchQuery,
                    0,
                    200,
                    IncludePrerelease,
                    CurrentArchitecture);
            });

            if (results != null)
            {
                // Results are filtered again to CurrentArchitecture and sorted by Id; for example,
                // with "Foo" 1.2.0 x64 installed, a result "foo" 1.3.0 x64 gets
                // IsNewerVersionAvailable true and InstalledVersion 1.2.0.
                Items.AddRange(
                    results
                        .Where(x => x.Architecture == CurrentArchitecture)
                        .Select(x =>
                        {
                            var packageViewModel = _packageViewModelFactory();
                            packageViewModel.FromSearchResult(x);
                            packageViewModel.IsNewerVersionAvailable = IsNewerVersionAvailable(x.Id, x.Version);

                            if (InstalledPackagesLookup.TryGetValue(new PackageKey(x.Id.ToLowerInvariant(), CurrentArchitecture), out var installedVersion))
                            {
                                packageViewModel.InstalledVersion = installedVersion;
                            }

                            return packageViewModel;
                        })
                        .OrderBy(x => x.Id));

                // Null when no result matched.
                ActiveItem = Items.FirstOrDefault();
            }
        }
        finally
        {
            IsSearching = false;
        }
    }

    /// <summary>
    /// A null package is ignored; this path never supplies an outer cancellation token.
    /// </summary>
    public async Task DownloadPackage(PackageViewModel? package)
    {
        if (package is null)
        {
            return;
        }

        await DownloadPackage(package.Id, package.SelectedVersion, package.Architecture, CancellationToken.None);
    }

    private async Task DownloadPackage(string id, SemVersion version, Architecture architecture, CancellationToken token)
    {
        var filename = _ioDialog.ShowSaveDialog("Save Package", $"{id}-{architecture}-{version}.rbpkg", "RICBox Package (*.rbpkg)|*.rbpkg");
        // A blank path means the save dialog produced no file name, so nothing is downloaded.
        if (string.IsNullOrWhiteSpace(filename))
        {
            return;
        }

        Stream? packageStream = null;

        // Linked so the dialog's cancel callback stops the download request, the copy, and the
        // delay together.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(token);

        try
        {
            // Uses the default showMessage, so a timeout or 404 shows the server-unavailable alert
            // and never reaches the catch blocks below.
            await HandleRbpacExceptions(async () =>
            {
                var rbpacClient = _rbpacClientFactory();

                var progress = new Progress<long>();

                (packageStream, var contentLength) =
                    await rbpacClient.DownloadPackageWithLengthAsync(id, version, architecture, cts.Token);

                var copyTask = Task.Run(async () =>
                {
                    // FileMode.Create overwrites an existing file at the chosen path.
                    using var fileStream = _filesystem.FileStream.Create(filename, FileMode.Create, FileAccess.Write);

                    await packageStream.CopyToWithProgressAsync(fileStream, progress, cancellationToken: cts.Token);
                });

                // The dialog gets the progress reporter, the total length, and a callback that
                // cancels cts; cancelling makes the awaited delay throw
                // OperationCanceledException, which is caught silently.
                _navigationController.OpenDownloadProgressDialog(
                    progress,
                    $"Downloading {id}-{architecture}-{version}",
                    contentLength,
                    () => cts.Cancel());

                // HACK: Need to wait at least the time it takes to open the window,
                // otherwise it throws an exception
                await Task.WhenAll(Task.Delay(1000, cts.Token), copyTask);

            });
        }
        catch (OperationCanceledException)
        {
            // Do nothing
        }
        catch (Exception e)
        {
            // Any other failure, including one from the copy task, is logged and reported once.
            _logger.Error(e);
            _messageBoxService.ShowError(
                "An error occurred downloading the package. Please try again.",
                "Download Error");
        }
        finally
        {
            // Disposed only after the copy has finished or failed, because the copy task reads
            // from it.
            packageStream?.Dispose();
        }

        // Only a cancelled download deletes the file; any error from the delete is ignored.
        if (cts.IsCancellationRequested)
        {
            try
            {
                // Try to delete the potentially broken file
                _filesystem.File.Delete(filename);
            }
            catch
            {
                // Do nothing
            }
        }
    }


    /// <summary>
    /// Uses SemVer precedence, which ignores build metadata: 1.3.0 against installed 1.2.0 gives
    /// true, 1.2.0-beta against 1.2.0 gives false, and an uninstalled package gives false.
    /// </summary>
    public bool IsNewerVersionAvailable(string id, SemVersion version)
    {
        var key = new PackageKey(id.ToLowerInvariant(), CurrentArchitecture);

        if (InstalledPackagesLookup.TryGetValue(key, out var installedVersion))
        {
            return version.ComparePrecedenceTo(installedVersion) > 0;
        }

        return false;
    }

    /// <summary>
    /// Record value equality lets a freshly built key find an existing dictionary entry.
    /// </summary>
    private record PackageKey(string Id, Architecture Architecture);

    private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();
}
