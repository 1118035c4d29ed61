/*
 * Describes one published package build: its identity (id, version, architecture), type, display
 * text, publish date, dependency list, tags, download count and flags for readme, prerelease and
 * listing. Dependencies defaults to an empty list, while Tags, Description and Title may be null,
 * so callers must check those three.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Rbpac.Packaging;
using Rbpac.Protocol.Converters;
using Semver;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class MetadataResult
{
    public string Id { get; set; } = string.Empty;

    [JsonConverter(typeof(SemVersionConverter))]
    public SemVersion Version { get; set; } = new SemVersion(0);
    public Architecture Architecture { get; set; }
    public PackageType Type { get; set; }
    public string? Description { get; set; }
    public string? Title { get; set; }
    public DateTime DatePublished { get; set; }
    public IReadOnlyList<DependencyResult> Dependencies { get; set; } = new List<DependencyResult>();
    public IReadOnlyList<string>? Tags { get; set; }
    public long Downloads { get; set; }
    public bool HasReadme { get; set; }
    public bool IsPrerelease { get; set; }
    public bool Listed { get; set; }
}
