/*
 * Builds a relative path endpoint/id/version/architecture, percent-escaping the three values but
 * not the endpoint, so an id containing '/' stays one segment.
 */
using Rbpac.Packaging;
using Semver;

namespace Rbpac.Protocol.Clients;

internal static class ClientHelpers
{
    internal static string BuildUri(string endpoint, string id, SemVersion version, Architecture architecture)
    {
        var pkgId = Uri.EscapeDataString(id);
        var pkgVersion = Uri.EscapeDataString(version.ToString());
        var pkgArch = Uri.EscapeDataString(architecture.ToString());
        return $"{endpoint}/{pkgId}/{pkgVersion}/{pkgArch}";
    }
}
