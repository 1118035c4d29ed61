using System.Collections.ObjectModel;

namespace JaldeVia.Core.Collections;

/// <summary>
/// An observable collection that also adds and removes ranges.
/// </summary>
public class BindableCollection<T> : ObservableCollection<T>
{
    public void AddRange(IEnumerable<T> items)
    {
        foreach (var item in items)
            Add(item);
    }

    public void RemoveRange(IEnumerable<T> items)
    {
        foreach (var item in items.ToList())
            Remove(item);
    }
}

/// <summary>
/// Items reached by name.
/// </summary>
public interface IReadOnlyIndexable<out T>
{
    T this[string key] { get; }
}

/// <summary>
/// Keeps the last <c>capacity</c> items pushed; index 0 is the oldest, <c>Size - 1</c> the newest.
/// </summary>
public class CircularBuffer<T>(int capacity)
{
    private readonly T[] _items = new T[capacity];
    private int _start;

    public int Size { get; private set; }

    public bool IsEmpty => Size == 0;

    public T this[int index] => index >= 0 && index < Size
        ? _items[(_start + index) % _items.Length]
        : throw new IndexOutOfRangeException($"Index {index} is outside the buffer of size {Size}");

    /// <summary>
    /// Adds the newest item; when full, the oldest one is dropped.
    /// </summary>
    public void PushBack(T item)
    {
        _items[(_start + Size) % _items.Length] = item;
        if (Size < _items.Length)
            Size++;
        else
            _start = (_start + 1) % _items.Length;
    }
}
