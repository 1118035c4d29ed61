/*
 * Lists the installed packages and marks those with a newer version on the server. On first
 * activation it fills Packages from the package service's installed list. It then checks every
 * installed id in parallel and, only if that check completes successfully, sets each wrapper's
 * flag on the UI thread. Ids are compared lower-cased throughout. Each activation replaces the
 * cancellation source, and deactivation cancels the current one.
 */
using AsyncAwaitBestPractices;
using NLog;
using Rbpac.Packaging;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Semver;
using Stylet;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rbpac.Protocol;

namespace RICBox.ViewModels.Updater;

public class InstalledPageViewModel : Screen, IDisposable
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IPackageService _packageService;
    /// <summary>
    /// Invoked once per package inside the parallel loop, so each concurrent request gets its own
    /// client instance.
    /// </summary>
    private readonly Func<Rbpac.Protocol.IRbpacClient> _rbpacClientFactory;

    /// <summary>
    /// Replaced on every activation after the old one is disposed; OnDeactivate cancels whichever
    /// is current.
    /// </summary>
    private CancellationTokenSource _cts;

    public BindableCollection<PackageEntityViewModel> Packages { get; } = new();

    #region Constructors

    public InstalledPageViewModel(IPackageService packageService, Func<Rbpac.Protocol.IRbpacClient> rbpacClientFactory)
    {
        _packageService = packageService;
        _rbpacClientFactory = rbpacClientFactory;
        DisplayName = "Installed";
    }

    #endregion

    #region Methods

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        _cts?.Dispose();
    }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        _cts?.Dispose();
        _cts = new CancellationTokenSource();

        Packages.Clear();
        // Each wrapper starts with IsNewVersionAvailable false until the background check below
        // sets it.
        Packages.AddRange(_packageService.InstalledPackages.Select(x => new PackageEntityViewModel { Package = x }));
        // The continuation acts only on a successful task, so a faulted or cancelled check leaves
        // every flag unchanged.
        GetPackageIdsWithNewVersionsAvailable(_cts.Token).ContinueWith(t =>
        {
            if (t.IsCompletedSuccessfully)
            {
                var idsWithNewVersions = t.Result;
                // Packages is bound to the view, so the flags are set on the UI thread rather than
                // the continuation's thread.
                Execute.OnUIThread(() =>
                {
                    // Lower-casing matches the set's keys, so an installed id "Foo" matches a
                    // returned "foo".
                    foreach (var package in Packages)
                        package.IsNewVersionAvailable = idsWithNewVersions.Contains(package.Package.Id.ToLowerInvariant());
                });
            }
        }).SafeFireAndForget();
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        _cts?.Dispose();
        _cts = new CancellationTokenSource();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        _cts.Cancel();
    }

    /// <summary>
    /// Queries every installed id concurrently and collects those whose newest server version
    /// outranks the installed one. On cancellation or error it returns whatever ids were gathered
    /// so far instead of throwing.
    /// </summary>
    public async Task<HashSet<string>> GetPackageIdsWithNewVersionsAvailable(CancellationToken token = default)
    {
        // A thread-safe sink for adds coming from concurrent loop bodies.
        var packageIdsWithNewerVersions = new BlockingCollection<string>();
        // Built before the try, so two installed ids differing only in case make ToDictionary
        // throw out of this method.
        var installedPackageLookup = _packageService.InstalledPackages
            .Select(x => new { x.Id, x.Version })
            .ToDictionary(k => k.Id.ToLowerInvariant(), v => v.Version);

        try
        {
            await Parallel.ForEachAsync(installedPackageLookup.Keys, token, async (id, innerToken) =>
            {
                try
                {
                    var result = await _rbpacClientFactory()
                        .GetVersionsAsync(id, includePrerelease: true, architecture: CurrentArchitecture, token: innerToken);

                    // A cancelled request records nothing for this id.
                    if (innerToken.IsCancellationRequested)
                        return;

                    if (result.Count == 0)
                        return;

                    // Highest SemVer precedence among the entries for this process's architecture.
                    var latestVersion = result
                        .Where(x => x.Architecture == CurrentArchitecture)
                        .OrderByDescending(x => x.Version, SemVersion.PrecedenceComparer)
                        .FirstOrDefault();

                    var installedVersion = installedPackageLookup[id];

                    // E.g. installed 1.2.0 and latest 1.10.0 compares greater, so the id is added;
                    // a latest of 1.2.0-beta ranks lower and is not.
                    if (latestVersion.Version.ComparePrecedenceTo(installedVersion) > 0)
                        packageIdsWithNewerVersions.Add(id, innerToken);
                }
                catch (Exception e)
                {
                    // One package's failure is logged here and the other ids keep being checked.
                    Logger.Error(e, "Error checking for newer package versions");
                }
            });
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error checking for newer package versions");
        }

        return packageIdsWithNewerVersions.ToHashSet();
    }

    public Architecture CurrentArchitecture =>
        Environment.Is64BitProcess ? Architecture.x64 : Architecture.x86;

    #endregion
}
