/*
 * Keeps each package's install state in RICBoxDbContext, with one row per id (matched
 * case-insensitively) and architecture. A row moves Queued → Pending through CompleteInstall and
 * Pending → Installed through FinalizeInstall. SetError can move it to Error from any state.
 * QueuePackageAsync reads id, version and architecture from the rbpkg's rbspec, then inserts a new
 * row or requeues the existing one. Each change method saves to the database before it returns.
 */
using Rbpac.Packaging;
using RICBox.Updater.Common.Database;
using RICBox.Updater.Common.Database.Entities;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using System;
using Semver;

namespace RICBox.Updater.Common.Services;

public class PackageService : IPackageService
{
    private readonly RICBoxDbContext _db;
    private readonly IFileSystem _fileSystem;
    
    public PackageService(RICBoxDbContext db, IFileSystem fileSystem)
    {
        _db = db;
        _fileSystem = fileSystem;
    }
    
    public async Task<Package> QueuePackageAsync(string rbpkgPath)
    {
        if (!_fileSystem.File.Exists(rbpkgPath))
            throw new FileNotFoundException("Rbpkg file not found", rbpkgPath);

        // Id, version and architecture come from the package's rbspec, not from its file name.
        Rbspec rbspec = await new PackageReader().GetRbspecAsync(rbpkgPath, default, _fileSystem);
        var packageId = rbspec.Metadata.Id;
        var packageVersion = rbspec.Metadata.Version;
        var architecture = rbspec.Metadata.Architecture;

        Package? package = GetPackageOrNull(packageId, architecture);
        // An existing row can be requeued only from Installed or Queued. A Pending or Error row
        // throws, so an errored package stays blocked until PurgeErrorPackages deletes its row.
        if (package is not null)
        {
            // validate some conditions
            if (package.State is not (PackageState.Installed or PackageState.Queued))
                throw new InvalidOperationException($"{packageId}-{packageVersion} ({architecture}) is in an intermediate state: {package.State}");

            // update
            package.Version = packageVersion;
            package.QueuedUtc = DateTime.UtcNow;
            package.InstalledUtc = default;
            package.State = PackageState.Queued;
            package.RbpkgPath = rbpkgPath;
            package.ErrorMessage = string.Empty;
            package.ExitCode = 0;
            // The same row is reused for any version. Requeueing 2.0.0 over an installed 1.0.0
            // overwrites the version and clears InstalledUtc and the old error details.
            _db.Packages.Update(package);
        }
        else
        {
            // insert
            package = new Package()
            {
                Id = packageId,
                Version = packageVersion,
                Architecture = architecture,
                QueuedUtc = DateTime.UtcNow,
                State = PackageState.Queued,
                RbpkgPath = rbpkgPath,
            };
            _db.Packages.Add(package);
        }
        
        await _db.SaveChangesAsync();

        // refresh
        package = GetPackageOrNull(packageId, architecture);
        // The row is read again after saving so the caller gets what was stored.
        if (package is null)
            throw new NullReferenceException("package from db is null");

        return package;
    }

    public void CompleteInstall(string id, Architecture architecture)
    {
        Package? package = GetPackageOrNull(id, architecture);
        if (package is null)
            throw new KeyNotFoundException($"{id} ({architecture}) not found");

        // Only Queued can become Pending. A second call for the same package throws, because it
        // then sees Pending.
        if (package.State != PackageState.Queued)
            throw new InvalidOperationException($"{id} ({architecture}) must be {PackageState.Queued} before transitioning to {PackageState.Pending}");
        
        package.State = PackageState.Pending;
        _db.Packages.Update(package);
        _db.SaveChanges();
    }

    public void FinalizeInstall(string id, Architecture architecture)
    {
        Package? package = GetPackageOrNull(id, architecture);
        if (package is null)
            throw new KeyNotFoundException($"{id} ({architecture}) not found");
        
        // Only Pending can become Installed, which is also when InstalledUtc is set.
        if (package.State != PackageState.Pending)
            throw new InvalidOperationException($"{id} ({architecture}) must be {PackageState.Pending} before transitioning to {PackageState.Installed}");
        
        package.State = PackageState.Installed;
        package.InstalledUtc = DateTime.UtcNow;
        _db.Packages.Update(package);
        _db.SaveChanges();
    }

    /// <summary>
    /// No state check is made here. A null message is stored as an empty string.
    /// </summary>
    public void SetError(string id, Architecture architecture, string errorMessage, int exitCode)
    {
        Package? package = GetPackageOrNull(id, architecture);
        if (package is null)
            throw new KeyNotFoundException($"{id} ({architecture}) not found");

        package.State = PackageState.Error;
        package.ErrorMessage = errorMessage ?? string.Empty;
        package.ExitCode = exitCode;
        _db.Packages.Update(package);
        _db.SaveChanges();
    }

    public int PurgeErrorPackages()
    {
        // The query is materialized before the loop, so rows are removed while iterating a list,
        // not the live query. The return value is SaveChanges' count of affected entries.
        foreach (var package in ErrorPackages.ToList())
        {
            _db.Packages.Remove(package);
        }

        return _db.SaveChanges();
    }

    public bool IsRbpkgQueued(string id, SemVersion version, Architecture architecture)
    {
        Package? package = GetPackageOrNull(id, architecture);
        // The version must match exactly. With 1.2.0 queued, asking for 1.2.1 returns false, and
        // so does asking for an Installed 1.2.0.
        return package is { State: PackageState.Queued } && package.Version.Equals(version);
    }

    public async Task<bool> IsRbpkgQueuedAsync(string rbpkgPath, IFileSystem fileSystem)
    {
        // Unlike QueuePackageAsync, this uses the caller's file system and does not check that the
        // file exists first.
        Rbspec rbspec = await new PackageReader().GetRbspecAsync(rbpkgPath, default, fileSystem);
        return IsRbpkgQueued(rbspec.Metadata.Id, rbspec.Metadata.Version, rbspec.Metadata.Architecture);
    }

    private Package? GetPackageOrNull(string id, Architecture architecture)
    {
        // Both sides are lower-cased, so "Foo" matches a stored "foo".
        return _db.Packages
          .Where(x => x.Id.ToLower() == id.ToLower())
          .Where(x => x.Architecture == architecture)
          .FirstOrDefault();
    }
    
    /// <summary>
    /// These properties return deferred queries that run each time they are enumerated.
    /// RbpkgInstaller sorts this one by QueuedUtc and copies it to a list before installing.
    /// </summary>
    public IEnumerable<Package> QueuedPackages => _db.Packages.Where(x => x.State == PackageState.Queued);
    public IEnumerable<Package> PendingPackages => _db.Packages.Where(x => x.State == PackageState.Pending);
    public IEnumerable<Package> InstalledPackages => _db.Packages.Where(x => x.State == PackageState.Installed);
    public IEnumerable<Package> ErrorPackages => _db.Packages.Where(x => x.State == PackageState.Error);
}
