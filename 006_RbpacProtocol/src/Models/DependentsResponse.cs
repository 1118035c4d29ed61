/*
 * A page of packages that depend on another, with a separate total hit count.
 */
using System.Diagnostics.CodeAnalysis;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class DependentsResponse
{
    public long TotalHits { get; set; }
    public IReadOnlyList<PackageDependent> Data { get; set; } = new List<PackageDependent>();
}
