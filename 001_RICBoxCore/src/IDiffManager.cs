/*
 * Diff tracking: ReadAndTrack and Sync act on diffs, two flags report their state, and GetDiffs
 * filters by optional memory type.
 */
using System;
using System.Collections.Generic;

namespace RICBox.Core;

public interface IDiffManager
{
    event EventHandler<DiffsChangedEventArgs> DiffsChanged;

    IReadOnlyList<IDiff> GetDiffs(string? memtype = null);
    void ReadAndTrack();
    void Sync();
    bool Synchronized { get; }
    bool TrackingChanges { get; }
    IReadOnlyList<Diff> AllDiffs { get; }
}

public interface IDiff
{
    /// <summary>
    /// Each diff names its memory type, set only at initialization.
    /// </summary>
    string MemType { get; init; }
}
