/*
 * Event message carrying a read-only list of offset diffs.
 */
using System.Collections.Generic;

namespace RICBox.Core.Events;

public class OffsetDiffsChanged(IReadOnlyList<Diff> diffs)
{
    public IReadOnlyList<Diff> Diffs { get; init; } = diffs;
}
