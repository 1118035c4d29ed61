/*
 * Holds the details of one remote package for display and version selection. FromSearchResult
 * fills it from a search hit, keeping only versions and dependency lists for the current process
 * architecture. Changing SelectedVersion reloads metadata and readme in the background, re-raises
 * the dependency and compatibility properties and publishes UpdaterCheckCompatibility. Metadata
 * fetches share _busyCts: a newer fetch cancels the one before, and deactivation during a fetch
 * cancels it. Compatibility is judged from the selected version's dependency whose id is "RICBox".
 */
using AsyncAwaitBestPractices;
using NLog;
using Rbpac.Packaging;
using Rbpac.Protocol;
using Rbpac.Protocol.Exceptions;
using Rbpac.Protocol.Models;
using JaldeVia.Core.Events;
using RICBox.Events;
using Semver;
using Stylet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RICBox.ViewModels.Updater;

public class PackageViewModel : Screen, IDisposable
{
    private static Logger _logger = LogManager.GetCurrentClassLogger();
    private readonly IEventAgg _eventAggregator;
    private readonly Func<IRbpacClient> _rbpacClientFactory;
    /// <summary>
    /// Belongs to the latest metadata fetch; GetMetadata swaps it atomically.
    /// </summary>
    private CancellationTokenSource _busyCts;

    #region Properties

    private SemVersion _version;
    private string _title;
    private string _description;
    private DateTime _datePublished;
    private bool _isLoading;
    private string _readmeMarkdown;
    private SemVersion _selectedVersion;
    private SemVersion _installedVersion;
    /// <summary>
    /// Starts empty so TagsDisplay yields "None" before any data is loaded.
    /// </summary>
    private List<string> _tags = [];

    public IReadOnlyList<SemVersion> Versions { get; set; } = Array.Empty<SemVersion>();

    /// <summary>
    /// Maps each version for the current architecture to its dependency rows; Dependencies reads
    /// the selected version's entry.
    /// </summary>
    public Dictionary<SemVersion, List<DependencyViewModel>> DependencyMap { get; set; } = new();

    #endregion

    public PackageViewModel(IEventAgg eventAggregator, Func<IRbpacClient> rbpacClientFactory)
    {
        _eventAggregator = eventAggregator;
        _rbpacClientFactory = rbpacClientFactory;
    }

    #region Methods

    /// <summary>
    /// ToDictionary throws if the result lists the same version twice for this architecture.
    /// Assigning SelectedVersion here starts a metadata fetch whenever the value changes.
    /// </summary>
    public void FromSearchResult(SearchResult result)
    {
        Id = result.Id;
        Version = result.Version;
        Architecture = result.Architecture;
        Versions = result.Versions.Where(x => x.Architecture == CurrentArchitecture).Select(x => x.Version)
            .ToList();
        Title = result.Title ?? result.Id;
        Description = result.Description ?? string.Empty;
        DatePublished = result.DatePublished;
        // The spread copies the tags into a new list, and null tags become an empty list.
        Tags = [..result.Tags ?? Array.Empty<string>()];
        SelectedVersion = result.Version;
        DependencyMap = result.Versions.Where(x => x.Architecture == CurrentArchitecture).ToDictionary(
            k => k.Version,
            v => v.Dependencies.Select(d => new DependencyViewModel { Id = d.Id, VersionRange = d.VersionRange })
                .ToList()
        );
    }

    #region Overrides of Screen

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        _busyCts?.Dispose();
    }

    protected override void OnViewLoaded()
    {
        base.OnViewLoaded();
        RefreshMetadata();
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        // Handlers receive this instance to check compatibility before the property is re-raised.
        _eventAggregator.Publish(new UpdaterCheckCompatibility
        {
            Package = this
        });
        NotifyOfPropertyChange(nameof(CompatibleWithInstalledRICBox));
    }

    protected override void OnClose()
    {
        base.OnClose();
        _busyCts?.Dispose();
    }

    /// <summary>
    /// Removes itself, so it cancels at most one fetch per subscription.
    /// </summary>
    private void OnDeactivatedHandler(object sender, DeactivationEventArgs e)
    {
        _busyCts?.Cancel();
        Deactivated -= OnDeactivatedHandler;
    }

    /// <summary>
    /// Marks loading and runs GetMetadata on the thread pool. IsLoading is cleared in the finally
    /// block, and again in the error callback, which logs the exception.
    /// </summary>
    internal void RefreshMetadata()
    {
        IsLoading = true;
        Task.Run(async () =>
        {
            try
            {
                await GetMetadata();
            }
            finally
            {
                IsLoading = false;
            }
        }).SafeFireAndForget(e =>
        {
            IsLoading = false;
            _logger.Error(e);
        });
    }

    private async Task GetMetadata()
    {
        // Cancels any earlier fetch so that a slower, older response cannot overwrite the
        // selection made last.
        // Each fetch keeps its own source, so a concurrent fetch cannot swap or dispose it midway.
        var busyCts = new CancellationTokenSource();
        var previousCts = Interlocked.Exchange(ref _busyCts, busyCts);
        previousCts?.Cancel();
        previousCts?.Dispose();

        try
        {
            var client = _rbpacClientFactory();

            // Subscribing for the duration of the request lets leaving the screen cancel it
            // through OnDeactivatedHandler.
            Deactivated += OnDeactivatedHandler;

            // A null result leaves every displayed field as it was.
            var metadata = await client.GetMetadataAsync(Id, SelectedVersion, CurrentArchitecture, busyCts.Token);
            if (metadata is not null)
            {
                Title = metadata.Title ?? metadata.Id;
                Description = metadata.Description ?? string.Empty;
                Tags = [..metadata.Tags ?? Array.Empty<string>()];
                DatePublished = metadata.DatePublished;
                Version = metadata.Version;

                // The readme stream is read fully into a string; packages without one get the
                // empty default.
                if (metadata.HasReadme)
                {
                    using var stream = await client.DownloadReadmeAsync(Id, SelectedVersion, Architecture, busyCts.Token);
                    using var sr = new StreamReader(stream);
                    ReadmeMarkdown = await sr.ReadToEndAsync();
                }
                else
                {
                    ReadmeMarkdown = GenerateDefaultReadme();
                }
            }
        }
        catch (RbpacException e) when (e.Message.Contains("OperationCanceledException"))
        {
        }
        catch (Exception e)
        {
            // Other failures are logged, and fields keep their earlier values.
            _logger.Error(e);
        }
        finally
        {
            // Runs on success, cancellation and failure alike.
            Deactivated -= OnDeactivatedHandler;
        }
    }

    #endregion

    private string GenerateDefaultReadme() =>
        string.Empty;

    #endregion

    #region Properties

    public bool IsLoading
    {
        get => _isLoading;
        set => SetAndNotify(ref _isLoading, value);
    }

    public string ReadmeMarkdown
    {
        get => _readmeMarkdown;
        internal set => SetAndNotify(ref _readmeMarkdown, value);
    }

    public SemVersion SelectedVersion
    {
        get => _selectedVersion;
        set
        {
            // SetAndNotify returns false when the value is unchanged, so reselecting the same
            // version triggers no fetch and no event.
            if (SetAndNotify(ref _selectedVersion, value))
            {
                RefreshMetadata();
                NotifyOfPropertyChange(nameof(Dependencies));
                NotifyOfPropertyChange(nameof(CompatibleWithInstalledRICBox));
                _eventAggregator.Publish(new UpdaterCheckCompatibility
                {
                    Package = this
                });
            }
        }
    }

    public SemVersion InstalledVersion
    {
        get => _installedVersion;
        set => SetAndNotify(ref _installedVersion, value);
    }

    public string Id { get; set; }

    public SemVersion Version
    {
        get => _version;
        set => SetAndNotify(ref _version, value);
    }

    public Architecture Architecture { get; set; }

    public Architecture CurrentArchitecture =>
        Environment.Is64BitProcess ? Architecture.x64 : Architecture.x86;

    public string Title
    {
        get => _title;
        set => SetAndNotify(ref _title, value);
    }

    public string Description
    {
        get => _description;
        set => SetAndNotify(ref _description, value);
    }

    public DateTime DatePublished
    {
        get => _datePublished;
        set => SetAndNotify(ref _datePublished, value);
    }

    public List<string> Tags
    {
        get => _tags;
        set
        {
            // TagsDisplay is derived from Tags and is notified even when SetAndNotify sees no
            // change.
            SetAndNotify(ref _tags, value);
            NotifyOfPropertyChange(nameof(TagsDisplay));
        }
    }

    public string TagsDisplay
    {
        get
        {
            // E.g. ["a", "b"] shows "a, b", while null or empty shows "None".
            if (Tags is null || Tags.Count == 0)
                return "None";
            return string.Join(", ", Tags);
        }
    }

    /// <summary>
    /// A selected version missing from the map yields an empty list.
    /// </summary>
    public IReadOnlyList<DependencyViewModel> Dependencies =>
        DependencyMap.TryGetValue(SelectedVersion, out var dependencyViewModels)
            ? dependencyViewModels
            : Array.Empty<DependencyViewModel>();

    /// <summary>
    /// True when any version has an entry in the map, even if the selected version's list is empty.
    /// </summary>
    public bool HasDependencies =>
        DependencyMap.Count > 0;

    public bool IsNewerVersionAvailable { get; set; }

    /// <summary>
    /// No range means compatible. Otherwise the running version without prerelease is tested, so
    /// 2.1.0-beta is checked as 2.1.0.
    /// </summary>
    public bool CompatibleWithInstalledRICBox =>
        string.IsNullOrWhiteSpace(CompatibleRICBoxVersionRange)
        || UpdaterHelpers.RICBoxVersion.WithoutPrerelease().Satisfies(CompatibleRICBoxVersionRange);

    /// <summary>
    /// Takes the first dependency whose id is exactly "RICBox" (case-sensitive); without one the
    /// range is empty.
    /// </summary>
    private string CompatibleRICBoxVersionRange =>
        Dependencies.FirstOrDefault(x => x.Id == "RICBox")?.VersionRange ?? string.Empty;

    /// <summary>
    /// Built from the selected version and running version with build metadata stripped.
    /// </summary>
    public string IncompatiblePluginMessage =>
        $"""
             This plugin is not available to install.
             {Id} {SelectedVersion.WithoutMetadata()} requires RICBox {CompatibleRICBoxVersionRange} but you are running {UpdaterHelpers.RICBoxVersion.WithoutMetadata()}.
             Install RICBox {CompatibleRICBoxVersionRange} and try installing the plugin again.
             """;

    #endregion
}
