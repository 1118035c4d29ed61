using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Rbpac.Packaging;
using RICBox.Updater.Common.Database.Entities;
using Semver;

namespace RICBox.Updater.Common.Services;

public interface IPackageService
{
    /// <summary> Read package from path and add to database queue </summary>
    Task<Package> QueuePackageAsync(string rbpkgPath);

    /// <summary> Queued -> Pending </summary>
    void CompleteInstall(string id, Architecture architecture);
    
    /// <summary> Pending -> Installed </summary>
    void FinalizeInstall(string id, Architecture architecture);
    
    /// <summary> * -> Error </summary>
    void SetError(string id, Architecture architecture, string errorMessage, int exitCode);
    
    /// <summary> Get all queued packages </summary>
    IEnumerable<Package> QueuedPackages { get; }
    
    /// <summary> Get all pending packages </summary>
    IEnumerable<Package> PendingPackages { get; }
    
    /// <summary> Get all installed packages </summary>
    IEnumerable<Package> InstalledPackages { get; }
    
    /// <summary> Get all packages that encountered an error state </summary>
    IEnumerable<Package> ErrorPackages { get; }
    
    /// <summary> Remove all error packages from database </summary>
    int PurgeErrorPackages();

    /// <summary> Whether this version of the package is queued </summary>
    bool IsRbpkgQueued(string id, SemVersion version, Architecture architecture);

    /// <summary> Whether the package in this file, by its rbspec, is queued </summary>
    Task<bool> IsRbpkgQueuedAsync(string rbpkgPath, IFileSystem fileSystem);
}
