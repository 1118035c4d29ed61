/*
 * Event message carrying a read-only list of bit-set diffs.
 */
using System.Collections.Generic;

namespace RICBox.Core.Events;

public class BitSetDiffsChanged(IReadOnlyList<BitSetDiff> bitSetDiffs)
{
    public IReadOnlyList<BitSetDiff> BitSetDiffs { get; init; } = bitSetDiffs;
}
