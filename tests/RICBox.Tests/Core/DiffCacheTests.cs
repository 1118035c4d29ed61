/*
 * DiffCache reports each diff it drops and each it takes in through the two callbacks given to its
 * constructor. The fixture records them in _calls as "-" or "+" followed by the diff's offset, so
 * the tests check both what changed and in which order.
 */
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

public class DiffCacheTests
{
    readonly List<string> _calls = new();
    readonly DiffCache<Diff> _cache;

    public DiffCacheTests() => _cache = new(d => _calls.Add("+" + d.Offset), d => _calls.Add("-" + d.Offset));

    [Fact]
    public void UpdateRemovesTheOldThenAddsTheNew()
    {
        _cache.Update([new Diff(1, 1, 2), new Diff(2, 1, 2)]);
        _calls.Clear();

        _cache.Update([new Diff(2, 1, 2), new Diff(3, [4, 5], [6, 7], "otp")]);

        // Every old diff is removed before any new one is added, even the one at offset 2 that
        // equals its predecessor, so Update replaces the whole set; the two removals are sorted
        // because their order is not asserted.
        Assert.Equal(["-1", "-2", "+2", "+3"], _calls.Take(2).Order().Concat(_calls.Skip(2)));
        Assert.Equal([2, 3], _cache.Contents.Select(d => d.Offset).Order());
    }

    [Fact]
    public void EqualDiffsAreKeptOnce()
    {
        // Diffs compare by content: the first two are equal and kept once, the third differs in
        // its last device byte, so two remain.
        _cache.Update([new Diff(1, [1, 2], [3, 4], "otp", "dev"), new Diff(1, [1, 2], [3, 4], "otp", "dev"), new Diff(1, [1, 2], [3, 5], "otp", "dev")]);

        Assert.Equal(2, _cache.Contents.Count);
    }

    [Fact]
    public void AnEmptyUpdateClearsTheCache()
    {
        _cache.Update([new Diff(1, 1, 2)]);

        _cache.Update([]);

        Assert.Empty(_cache.Contents);
        Assert.Equal(["+1", "-1"], _calls);
    }
}
