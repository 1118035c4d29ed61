/*
 * Settable record holding a dependent package's Id, excluded from coverage.
 */
using System.Diagnostics.CodeAnalysis;

namespace Rbpac.Protocol.Models;
[ExcludeFromCodeCoverage]
public record PackageDependent
{
    public string Id { get; set; }

    public PackageDependent()
    {
        // Id starts empty, not null.
        Id = string.Empty;
    }
}
