/*
 * Models a search reply: a total hit count plus a list of results. Each result carries its
 * versions, dependencies and download counts, and versions are read and written through
 * SemVersionConverter.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Rbpac.Packaging;
using Rbpac.Protocol.Converters;
using Semver;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class SearchResponse
{
    /// <summary>
    /// TotalHits is a separate value from Data, so it need not equal Data.Count.
    /// </summary>
    public long TotalHits { get; set; }
    public IReadOnlyList<SearchResult> Data { get; set; } = new List<SearchResult>();
}

[ExcludeFromCodeCoverage]
public class SearchResult
{
    public string Id { get; set; } = string.Empty;
    /// <summary>
    /// An unparseable version string deserializes to null through the converter, despite the
    /// non-nullable property type.
    /// </summary>
    [JsonConverter(typeof(SemVersionConverter))]
    public SemVersion Version { get; set; } = new(0);
    public Architecture Architecture { get; set; }
    /// <summary>
    /// Description, Title and Tags are null unless set, despite their non-nullable types. The list
    /// properties instead start empty.
    /// </summary>
    public string Description { get; set; } = null!;
    public string Title { get; set; } = null!;
    public DateTime DatePublished { get; set; }
    public IReadOnlyList<string> Tags { get; set; } = null!;
    public long TotalDownloads { get; set; }
    public IReadOnlyList<SearchVersionResult> Versions { get; set; } = new List<SearchVersionResult>();
    public IReadOnlyList<DependencyResult> Dependencies { get; set; } = new List<DependencyResult>();
}

[ExcludeFromCodeCoverage]
public class SearchVersionResult
{
    [JsonConverter(typeof(SemVersionConverter))]
    public SemVersion Version { get; set; } = new(0);
    public Architecture Architecture { get; set; }
    public long Downloads { get; set; }
    public IReadOnlyList<DependencyResult> Dependencies { get; set; } = new List<DependencyResult>();
}
