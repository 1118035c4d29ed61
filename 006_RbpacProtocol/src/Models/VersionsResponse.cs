/*
 * Models a versions reply: a total count and a list of version and architecture pairs. Each
 * version is parsed by SemVersionConverter, which yields null for unparseable text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Rbpac.Packaging;
using Rbpac.Protocol.Converters;
using Semver;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class VersionsResponse
{
    public long TotalHits { get; set; }
    public IReadOnlyList<VersionResult> Data { get; set; } = new List<VersionResult>();
}

[ExcludeFromCodeCoverage]
public class VersionResult
{
    [JsonConverter(typeof(SemVersionConverter))]
    public SemVersion Version { get; set; } = new(0);
    public Architecture Architecture { get; set; }
}
