using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Rbpac.Packaging;
using Rbpac.Protocol.Converters;
using Semver;

namespace Rbpac.Protocol.Models;

/// <summary>
/// Request model for publishing one package version; the version travels as a semver string through
/// SemVersionConverter.
/// </summary>
[ExcludeFromCodeCoverage]
public class PublishRequest
{
    /// <summary>
    /// The ID of the package to publish.
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// The semver version of the package to publish.
    /// </summary>
    [JsonConverter(typeof(SemVersionConverter))]
    public SemVersion Version { get; set; } = new(0);

    /// <summary>
    /// The architecture the package supports.
    /// </summary>
    public Architecture Architecture { get; set; }
}
