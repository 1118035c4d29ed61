namespace JaldeVia.Core.Settings;

/// <summary>
/// Where the recent files are stored, as one '|'-separated string.
/// </summary>
public interface IRecentFileSettings
{
    string RecentFilenames { get; set; }
}
