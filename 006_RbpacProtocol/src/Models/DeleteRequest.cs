/*
 * Identifies one package build to delete by id, version and architecture; Version defaults to
 * 0.0.0 and serializes through a custom System.Text.Json converter.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;
using Rbpac.Packaging;
using Rbpac.Protocol.Converters;
using Semver;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class DeleteRequest
{
    public string Id { get; set; } = string.Empty;

    [JsonConverter(typeof(SemVersionConverter))]
    public SemVersion Version { get; set; } = new SemVersion(0);

    public Architecture Architecture { get; set; }
}
