using System.Collections.Concurrent;

namespace RICBox.Core;

/// <summary>
/// A class designed to maintain a collection in sync with an external source.
/// </summary>
/// <typeparam name="T">The type of the elements in the collection.</typeparam>
public class DiffCache<T>
    where T: IDiff
{
    private readonly Action<T>? _addAction;
    private readonly Action<T>? _removeAction;
    /// <summary>
    /// Used as a set: only the keys matter and every value is null. Elements equal under T's
    /// equality collapse into one entry.
    /// </summary>
    private readonly ConcurrentDictionary<T, object?> _cache = new();

    /// <param name="addAction">
    /// Action that will be invoked on any element added or replaced during an
    /// Update().  For example, this could add a highlight in a corresponding
    /// GUI hex view.
    /// This invocation happens before the element is added to the cache.
    /// May be null if no such action is required.
    /// </param>
    /// <param name="removeAction">
    /// Action that will be invoked on any element removed or replaced during
    /// Update().  For example, this could remove a highlight in a
    /// corresponding GUI hex view.
    /// This invocation happens before the element is removed from the cache.
    /// May be null if no such action is required.
    /// </param>
    public DiffCache(Action<T>? addAction, Action<T>? removeAction)
    {
        _addAction = addAction;
        _removeAction = removeAction;
    }

    /// <summary>
    /// Update the elements currently in the cache to match the passed collection.
    /// </summary>
    /// <param name="diffs">The new collection of elements to be cached.</param>
    public void Update(IReadOnlyList<T> diffs)
    {
        // Keys are snapshotted first so that removal does not run inside enumeration of the live
        // key set. Every cached element gets removeAction, even if it is also in the new list, so
        // an unchanged element is removed and then added again. A concurrent read of Contents may
        // see a partly cleared or partly filled cache.
        foreach (var entry in _cache.Keys.ToList())
        {
            _removeAction?.Invoke(entry);
            _cache.Remove(entry, out var _);
        }

        foreach (var entry in diffs)
        {
            // A duplicate in diffs still gets addAction once per occurrence, but TryAdd keeps only
            // one entry.
            _addAction?.Invoke(entry);
            _cache.TryAdd(entry, null);
        }
    }

    /// <summary>
    /// The elements currently in the cache.
    /// </summary>
    public IReadOnlyList<T> Contents => _cache.Keys.ToList();
}
