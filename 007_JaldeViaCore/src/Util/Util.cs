/*
 * Small static helpers: a UTC clock accessor, a hex digit counter, a command-line option parser
 * and a wrapper that gives immutable lists value equality. The helpers share no state; each works
 * only on its arguments or on process-wide values such as the clock and the command line.
 */
using System.Collections;
using System.Collections.Immutable;

namespace JaldeVia.Core.Util;

public static class HighResolutionDateTime
{
    /// <summary>
    /// .NET reads the precise system clock on Windows and Linux.
    /// </summary>
    public static DateTime UtcNow => DateTime.UtcNow;
}

public static class Math
{
    /// <summary>
    /// Hex digits needed to write the whole part of <paramref name="value"/>; at least one.
    /// </summary>
    public static int NumberOfHexDigits(double value)
    {
        // Starts at one, so values below 16, including zero and negatives, need one digit. Each
        // division by 16 drops one hex digit: 255 becomes 15.94 after one pass, giving 2; 256
        // becomes 16 and then 1, giving 3 (0x100).
        var digits = 1;
        while (value >= 16)
        {
            value /= 16;
            digits++;
        }
        return digits;
    }
}

public static class CommandLine
{
    /// <summary>
    /// The process's options as key/value pairs, keys without their leading dashes: <c>--key=value</c>,
    /// <c>--key value</c>, or <c>--key</c> alone with an empty value.
    /// </summary>
    public static Dictionary<string, string> GetParsedCommandLineArgs()
    {
        var args = System.Environment.GetCommandLineArgs();
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // Index 0 is the program path, so scanning starts at 1; arguments not starting with '-'
        // are skipped unless they are taken as a value below.
        for (var i = 1; i < args.Length; i++)
        {
            if (!args[i].StartsWith('-'))
                continue;
            // Removes any number of leading dashes, so -v, --v and ---v give the same key; keys
            // compare ignoring case, and a repeated key keeps its last value.
            var option = args[i].TrimStart('-');
            var separator = option.IndexOf('=');
            // Splits at the first '=', so --a=b=c gives key a with value b=c; otherwise the next
            // argument becomes the value unless it starts with '-', so --offset -5 stores an empty
            // offset and then a key 5.
            if (separator >= 0)
                result[option[..separator]] = option[(separator + 1)..];
            else if (i + 1 < args.Length && !args[i + 1].StartsWith('-'))
                result[option] = args[++i];
            else
                result[option] = string.Empty;
        }
        return result;
    }
}

public static class ImmutableListExtensions
{
    /// <summary>
    /// The same list, but equal to any list with the same items in the same order.
    /// </summary>
    public static IImmutableList<T> WithValueSemantics<T>(this IImmutableList<T> list) => new ValueList<T>(list);

    /// <summary>
    /// Delegates every read and every change to the wrapped list; each change wraps its result
    /// again, so derived lists keep value equality.
    /// </summary>
    private sealed class ValueList<T>(IImmutableList<T> list) : IImmutableList<T>, IEquatable<IImmutableList<T>>
    {
        public T this[int index] => list[index];
        public int Count => list.Count;
        public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>
        /// Items are compared in order with their default equality, so [1,2] equals [1,2] but not
        /// [2,1].
        /// </summary>
        public bool Equals(IImmutableList<T>? other) => other is not null && list.SequenceEqual(other);
        public override bool Equals(object? obj) => obj is IImmutableList<T> other && Equals(other);
        /// <summary>
        /// Combines item hashes in order starting from 0, so lists that are equal by Equals get
        /// equal hashes, and an empty list hashes to 0.
        /// </summary>
        public override int GetHashCode() => list.Aggregate(0, (hash, item) => HashCode.Combine(hash, item));

        public IImmutableList<T> Add(T value) => list.Add(value).WithValueSemantics();
        public IImmutableList<T> AddRange(IEnumerable<T> items) => list.AddRange(items).WithValueSemantics();
        public IImmutableList<T> Clear() => list.Clear().WithValueSemantics();
        public int IndexOf(T item, int index, int count, IEqualityComparer<T>? equalityComparer) => list.IndexOf(item, index, count, equalityComparer);
        public IImmutableList<T> Insert(int index, T element) => list.Insert(index, element).WithValueSemantics();
        public IImmutableList<T> InsertRange(int index, IEnumerable<T> items) => list.InsertRange(index, items).WithValueSemantics();
        public int LastIndexOf(T item, int index, int count, IEqualityComparer<T>? equalityComparer) => list.LastIndexOf(item, index, count, equalityComparer);
        public IImmutableList<T> Remove(T value, IEqualityComparer<T>? equalityComparer) => list.Remove(value, equalityComparer).WithValueSemantics();
        public IImmutableList<T> RemoveAll(Predicate<T> match) => list.RemoveAll(match).WithValueSemantics();
        public IImmutableList<T> RemoveAt(int index) => list.RemoveAt(index).WithValueSemantics();
        public IImmutableList<T> RemoveRange(IEnumerable<T> items, IEqualityComparer<T>? equalityComparer) => list.RemoveRange(items, equalityComparer).WithValueSemantics();
        public IImmutableList<T> RemoveRange(int index, int count) => list.RemoveRange(index, count).WithValueSemantics();
        public IImmutableList<T> Replace(T oldValue, T newValue, IEqualityComparer<T>? equalityComparer) => list.Replace(oldValue, newValue, equalityComparer).WithValueSemantics();
        public IImmutableList<T> SetItem(int index, T value) => list.SetItem(index, value).WithValueSemantics();
    }
}
