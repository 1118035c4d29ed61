using Semver;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;
using Rbpac.Packaging;

namespace RICBox.Services;

/// <summary>
/// Packages are first enqueued and then installed as a batch by InstallNow.
/// </summary>
public interface IPackageInstallerService
{
  /// <summary> See if there are any updates available for 'installed' applications. </summary>
  /// <param name="token"> Cancellation Token </param>
  /// <returns> List of tuples with the package id and the available version. </returns>
  Task<List<(string PackageId, SemVersion NewVersion)>> CheckForUpdatesAsync(CancellationToken token);

  /// <summary> Install pending packages immediately </summary>
  void InstallNow();

  /// <summary> Enqueue a local package file for installation. </summary>
  /// <param name="rbpkgPath"> A list of full paths to local packages. </param>
  Task EnqueueLocalPackageAsync(params string[] rbpkgPath);
  
  /// <summary> Enqueue a remote package file for installation. </summary>
  /// <param name="id">Package ID</param>
  /// <param name="version">Package Version</param>
  Task EnqueueOnlinePackageAsync(string id, SemVersion version, Architecture architecture);

  /// <summary> Checks installation status, notifies user and resets them </summary>
  void NotifyAndClearInstallerStatus();
}
