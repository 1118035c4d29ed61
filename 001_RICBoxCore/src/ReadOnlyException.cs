namespace RICBox.Core;

/// <summary>
/// An exception class representing the fact that the requested field
/// is currently in read-only state and cannot be modified.
/// </summary>
public class ReadOnlyException : Exception
{
    // Inspired by
    // https://learn.microsoft.com/en-us/dotnet/standard/exceptions/how-to-create-user-defined-exceptions

    public ReadOnlyException()
    {
    }

    /// <summary>
    /// No constructor sets CanonicalName or Value. Callers supply them with an object initializer,
    /// and both stay null otherwise.
    /// </summary>
    public ReadOnlyException(string message)
        : base(message)
    {
    }

    public ReadOnlyException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// The canonical name of the field that was written to.
    /// </summary>
    public string? CanonicalName { get; init; }

    /// <summary>
    /// The value that was attempted to be written to the bitset/datafield.
    /// </summary>
    /// <remarks>
    /// Since this is used from Python where the values has no solid type,
    /// it seems best to follow suit and just store it with the simplest
    /// type possible.
    /// </remarks>
    public object? Value { get; init; }
}
