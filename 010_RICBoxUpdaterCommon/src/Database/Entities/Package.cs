using System;
using Rbpac.Packaging;
using Semver;

namespace RICBox.Updater.Common.Database.Entities;

/// <summary>
/// One row per package id and architecture; queueing a new version updates the row.
/// </summary>
public class Package
{
    public string Id { get; set; } = string.Empty;
    public Architecture Architecture { get; set; }

    /// <summary> Stored as text. </summary>
    public SemVersion Version { get; set; } = new(0, 0, 0);

    public DateTime QueuedUtc { get; set; }
    public DateTime InstalledUtc { get; set; }
    public PackageState State { get; set; }
    public string RbpkgPath { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
    public int ExitCode { get; set; }
}
