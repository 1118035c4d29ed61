/*
 * Immutable event record with value equality, carrying an optional file name that can only be set
 * at initialization.
 */
using System.Diagnostics.CodeAnalysis;

namespace JaldeVia.UI.Core.Events;

[ExcludeFromCodeCoverage]
public record AddRecentFile
{
    public string? Filename { get; init; }
}
