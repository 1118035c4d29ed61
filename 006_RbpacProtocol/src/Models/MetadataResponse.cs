/*
 * Metadata entries plus a total hit count; the client reads only the first entry.
 */
using System.Diagnostics.CodeAnalysis;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class MetadataResponse
{
    public long TotalHits { get; set; }
    public IReadOnlyList<MetadataResult> Data { get; set; } = new List<MetadataResult>();
}
