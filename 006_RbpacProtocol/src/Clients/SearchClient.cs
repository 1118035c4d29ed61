/*
 * Queries the search API for packages, dependents, available versions and per-version metadata.
 * Each JSON reply is deserialized into a response model through RbpacHttpClient.GetFromJsonAsync.
 * All paths sit under "search". Free search adds a query string built from a dictionary of
 * parameters, versions adds its own hand-built prerelease and architecture parameters, and
 * metadata reuses ClientHelpers.BuildUri.
 */
using Rbpac.Packaging;
using Semver;
using Rbpac.Protocol.Models;
using System.Text;

namespace Rbpac.Protocol.Clients;

internal interface ISearchClient
{
    Task<Result<SearchResponse>> SearchAsync(string? query = null, int skip = 0, int take = 20,
        bool includePrerelease = false, Architecture? architecture = null,
        CancellationToken token = default);

    Task<Result<DependentsResponse>> DependentsAsync(string id, CancellationToken token = default);

    Task<Result<VersionsResponse>> VersionsAsync(string id, bool includePrerelease = false,
        Architecture? architecture = null,
        CancellationToken token = default);

    Task<Result<MetadataResponse>> MetadataAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default);
}

internal class SearchClient : ISearchClient
{
    private static readonly string _endpoint = "search";
    private readonly RbpacHttpClient _rbpacHttpClient;

    public SearchClient(RbpacHttpClient rbpacHttpClient)
    {
        _rbpacHttpClient = rbpacHttpClient ?? throw new ArgumentNullException(nameof(rbpacHttpClient));
    }

    public async Task<Result<SearchResponse>> SearchAsync(string? query = null, int skip = 0, int take = 20,
        bool includePrerelease = false, Architecture? architecture = null,
        CancellationToken token = default)
    {
        var queryStr = BuildSearchQueryString(query, skip, take, includePrerelease, architecture);

        // The query string starts with '?', so the path looks like search/?q=...; with no
        // parameters it is just search/.
        var searchUri = _endpoint + "/" + queryStr;

        return await _rbpacHttpClient.GetFromJsonAsync<SearchResponse>(searchUri, token);
    }

    public async Task<Result<DependentsResponse>> DependentsAsync(string id, CancellationToken token = default)
    {
        // A null id escapes as empty, giving search/dependents/ with no id segment.
        var uri = $"{_endpoint}/dependents/" + Uri.EscapeDataString(id ?? string.Empty);

        return await _rbpacHttpClient.GetFromJsonAsync<DependentsResponse>(uri, token);
    }

    public async Task<Result<VersionsResponse>> VersionsAsync(string id, bool includePrerelease = false,
        Architecture? architecture = null,
        CancellationToken token = default)
    {
        var uri = $"{_endpoint}/versions/" + Uri.EscapeDataString(id ?? string.Empty);
        if (includePrerelease) uri += $"?prerelease=true";
        // The separator depends on whether prerelease was added. E.g. both set gives
        // search/versions/foo?prerelease=true&architecture=<value>, and architecture alone gives
        // ?architecture=<value>. The architecture value is appended without escaping.
        if (architecture != null) uri += (includePrerelease ? "&" : "?") + $"architecture={architecture.Value}";

        return await _rbpacHttpClient.GetFromJsonAsync<VersionsResponse>(uri, token);
    }

    public async Task<Result<MetadataResponse>> MetadataAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        var uri = ClientHelpers.BuildUri(_endpoint + "/metadata", id, version, architecture);

        return await _rbpacHttpClient.GetFromJsonAsync<MetadataResponse>(uri, token);
    }

    /// <summary>
    /// SearchAsync passes non-null skip, take and prerelease, so those always appear; only q and
    /// architecture can be left out. Prerelease comes from bool.ToString, so it is sent as True or
    /// False, unlike the lowercase true that VersionsAsync sends.
    /// </summary>
    private string BuildSearchQueryString(string? query, int? skip, int? take, bool? includePrerelease, Architecture? architecture)
    {
        var queryParts = new Dictionary<string, string>();
        if (!string.IsNullOrEmpty(query))
            queryParts["q"] = query;
        if (skip != null)
            queryParts["skip"] = skip.Value.ToString();
        if (take != null)
            queryParts["take"] = take.Value.ToString();
        if (includePrerelease != null)
            queryParts["prerelease"] = includePrerelease.Value.ToString();
        if (architecture != null)
            queryParts["architecture"] = architecture.Value.ToString();

        return GenerateQueryString(queryParts);
    }

    /// <summary>
    /// The first pair gets '?' and every later one '&amp;'. Keys and values are percent-escaped,
    /// e.g. a query of "c# lib" becomes q=c%23%20lib.
    /// </summary>
    private string GenerateQueryString(Dictionary<string, string> queryParts)
    {
        var sb = new StringBuilder();
        var nextQuery = false;
        foreach (var (key, value) in queryParts)
        {
            sb.Append(nextQuery ? '&' : '?');
            sb.Append(Uri.EscapeDataString(key));
            sb.Append('=');
            sb.Append(Uri.EscapeDataString(value));
            nextQuery = true;
        }

        return sb.ToString();
    }
}
