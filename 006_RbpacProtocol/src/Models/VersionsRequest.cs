/*
 * Carries a package id plus prerelease and optional architecture filters for a versions lookup.
 */
using System.Diagnostics.CodeAnalysis;
using Rbpac.Packaging;

namespace Rbpac.Protocol.Models;

[ExcludeFromCodeCoverage]
public class VersionsRequest
{
    public string Id { get; set; } = string.Empty;
    public bool IncludePrerelease { get; set; }
    public Architecture? Architecture { get; set; }
}
