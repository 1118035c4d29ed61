using JaldeVia.Core.Settings;

namespace RICBox.UI.WPF.Core;

/// <summary>
/// The program's settings (settings.json); each value is stored when it is set.
/// </summary>
public interface IRICBoxSettings : IRecentFileSettings
{
	string? UpdateServerUrl { get; set; }

	bool IgnoreManualRbpkgSignature { get; set; }

	bool SearchAndNotifyPrereleaseVersions { get; set; }

	bool ShowTraceLog { get; set; }

	bool ShowDebugLog { get; set; }
}
