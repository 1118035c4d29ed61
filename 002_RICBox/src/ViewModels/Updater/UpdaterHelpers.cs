/*
 * Reads the running assembly's product version and parses it as a semantic version.
 */
using Semver;
using System.Diagnostics;
using System.Reflection;

namespace RICBox.ViewModels.Updater;

internal static class UpdaterHelpers
{
    /// <summary>
    /// Re-reads and re-parses on every access; a missing product version throws.
    /// </summary>
    internal static SemVersion RICBoxVersion => SemVersion.Parse(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion!, SemVersionStyles.Any);
}
