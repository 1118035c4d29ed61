/*
 * One dependency of a package: target id, optional version range and architecture.
 */
using Rbpac.Packaging;

namespace Rbpac.Protocol.Models;

public class DependencyResult
{
    public string Id { get; set; } = string.Empty;
    public string? VersionRange { get; set; }
    public Architecture Architecture { get; set; }
}
