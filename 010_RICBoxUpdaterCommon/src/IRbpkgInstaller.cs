namespace RICBox.Updater.Common;

/// <summary>
/// What the updater process serves on the pipe <see cref="RbpkgInstaller.PipeName"/>.
/// </summary>
public interface IRbpkgInstaller
{
    /// <summary> Starts installing the queued packages in the background and returns at once. </summary>
    void Start(RbpkgInstallerOptions options);

    bool InstallationInProgress();
}
