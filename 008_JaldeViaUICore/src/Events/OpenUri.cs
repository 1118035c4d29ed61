/*
 * Immutable event record with value equality, carrying an optional Uri that can only be set at
 * initialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace JaldeVia.UI.Core.Events;

[ExcludeFromCodeCoverage]
public record OpenUri
{
    public Uri? Uri { get; init; }
}
