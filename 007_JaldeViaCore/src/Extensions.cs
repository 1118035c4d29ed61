namespace JaldeVia.Core;

public static class DictionaryExtensions
{
    /// <summary>
    /// True when both dictionaries hold the same keys with equal values.
    /// </summary>
    public static bool ContentEquals<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
    {
        if (ReferenceEquals(dictionary, other))
            return true;
        if (other is null || dictionary.Count != other.Count)
            return false;
        return dictionary.All(x => other.TryGetValue(x.Key, out var value) && Equals(x.Value, value));
    }
}

public static class StreamExtensions
{
    /// <summary>
    /// Copies the stream and reports the number of bytes copied so far after each block.
    /// </summary>
    public static async Task CopyToWithProgressAsync(this Stream source, Stream destination, IProgress<long>? progress = null,
        int bufferSize = 81920, CancellationToken cancellationToken = default)
    {
        var buffer = new byte[bufferSize];
        long total = 0;
        int read;
        while ((read = await source.ReadAsync(buffer, cancellationToken)) > 0)
        {
            await destination.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
            total += read;
            progress?.Report(total);
        }
    }
}
