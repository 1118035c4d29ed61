/*
 * Gives callers an exception-based front over the package API. Each public method forwards to the
 * search, package or publish client, which return Result values, and DefaultHandler turns those
 * into plain data or an RbpacException. The public constructor builds and configures its own
 * HttpClient from a URL and an optional key, while the internal one adopts a prepared
 * RbpacClientFactory. Overloads that take a version string parse it and delegate to the SemVersion
 * overload, and the plain download methods call their WithLength variants and drop the length.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using Rbpac.Packaging;
using Rbpac.Protocol.Clients;
using Rbpac.Protocol.Exceptions;
using Rbpac.Protocol.Models;
using Semver;

namespace Rbpac.Protocol;

public class RbpacClient : IRbpacClient
{
    private readonly RbpacClientFactory _clientFactory;
    private readonly ISearchClient _searchClient;
    private readonly IPackageClient _packageClient;
    private readonly IPublishClient _publishClient;

    /// <summary>
    /// Holds the base address as given: the caller's string in the public constructor, or the
    /// HttpClient's absolute URI (empty if it has none) in the internal one.
    /// </summary>
    public string ApiUrl { get; }
    /// <summary>
    /// Null when no key was supplied or when the header is absent.
    /// </summary>
    public string? ApiKey { get; }

    /// <summary>
    /// Reads the product version of the executing assembly's file, or 0.0.0 when it has none; the
    /// value is sent in the User-Agent header.
    /// </summary>
    private static string RbpacClientVersion => FileVersionInfo
        .GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location)
        .ProductVersion ?? "0.0.0";

    /// <summary>
    /// Adopts an already configured factory and reads ApiUrl and ApiKey back from its HttpClient
    /// instead of configuring that client again.
    /// </summary>
    internal RbpacClient(RbpacClientFactory clientFactory)
    {
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
        ApiUrl = clientFactory.HttpClient.BaseAddress?.AbsoluteUri ?? string.Empty;

        if (clientFactory.HttpClient.DefaultRequestHeaders.Contains(Constants.ApiKeyHeader))
        {
            var headerValues = clientFactory.HttpClient.DefaultRequestHeaders.GetValues(Constants.ApiKeyHeader);
            // Only the first value is kept if the header was added several times.
            ApiKey = headerValues.First();
        }

        _searchClient = clientFactory.SearchClient;
        _packageClient = clientFactory.PackageClient;
        _publishClient = clientFactory.PublishClient;
    }

    /// <summary>
    /// Creates its own HttpClient with gzip and deflate decompression, configures it, then builds
    /// the sub-clients on it. ApiKey must be assigned before ConfigureHttpClient runs, because that
    /// method reads ApiKey to decide whether to add the key header.
    /// </summary>
    public RbpacClient(string apiUrl, string? apiKey = null)
    {
        ApiUrl = apiUrl;
        ApiKey = apiKey;

        var httpClient = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        });

        ConfigureHttpClient(httpClient, apiUrl);
        _clientFactory = new RbpacClientFactory(httpClient);

        _searchClient = _clientFactory.SearchClient;
        _packageClient = _clientFactory.PackageClient;
        _publishClient = _clientFactory.PublishClient;
    }

    private void ConfigureHttpClient(HttpClient httpClient, string apiUrl)
    {
        if (!apiUrl.ToLower().StartsWith("http://") && !apiUrl.ToLower().StartsWith("https://"))
        {
            apiUrl = "http://" + apiUrl;
        }

        httpClient.BaseAddress = new Uri(apiUrl);
        // Every request then carries a User-Agent of the form RbpacClient/<product version>.
        httpClient.DefaultRequestHeaders.UserAgent.Add(
            new ProductInfoHeaderValue("RbpacClient", RbpacClientVersion)
        );

        // A blank or whitespace-only key adds no header.
        if (!string.IsNullOrWhiteSpace(ApiKey))
        {
            httpClient.DefaultRequestHeaders.Add(Constants.ApiKeyHeader, ApiKey);
        }
    }

    /// <summary>
    /// Unwraps a successful result or throws an RbpacException that carries the result's message. A
    /// timeout result falls to the IErrorResult arm, and cancellation also surfaces as an
    /// RbpacException rather than as an OperationCanceledException. A result that is neither a
    /// success nor an error reaches MissingPatternMatch, which throws.
    /// </summary>
    private T DefaultHandler<T>(Result<T> result)
    {
        return result switch
        {
            SuccessResult<T> success => success.Data,
            HttpErrorResult<T> httpError => throw new RbpacException(httpError.Message),
            CanceledResult<T> canceled => throw new RbpacException(canceled.Message),
            IErrorResult error => throw new RbpacException(error.Message),
            _ => result.MissingPatternMatch<T>()
        };
    }

    public async Task<IReadOnlyList<SearchResult>> SearchAsync(string query, bool includePrerelease = false, Architecture? architecture = default, CancellationToken token = default)
    {
        // This overload always asks for the first page of 20 results.
        Result<SearchResponse> result = await _searchClient.SearchAsync(query, 0, 20, includePrerelease, architecture, token);
        return DefaultHandler<SearchResponse>(result).Data;
    }

    /// <summary>
    /// skip and take pass to the search client unchanged; only the page's Data list is returned,
    /// and its total hit count is dropped.
    /// </summary>
    public async Task<IReadOnlyList<SearchResult>> SearchAsync(string query, int skip, int take, bool includePrerelease = false, Architecture? architecture = default, CancellationToken token = default)
    {
        Result<SearchResponse> result = await _searchClient.SearchAsync(query, skip, take, includePrerelease, architecture, token);
        return DefaultHandler<SearchResponse>(result).Data;
    }

    /// <summary>
    /// Returns only Data; the response's total hit count is not exposed.
    /// </summary>
    public async Task<IReadOnlyList<PackageDependent>> GetDependentsAsync(string id, CancellationToken token = default)
    {
        Result<DependentsResponse> result = await _searchClient.DependentsAsync(id, token);
        return DefaultHandler<DependentsResponse>(result).Data;
    }

    public async Task<IReadOnlyList<VersionResult>> GetVersionsAsync(string id, bool includePrerelease = false, Architecture? architecture = default, CancellationToken token = default)
    {
        Result<VersionsResponse> result = await _searchClient.VersionsAsync(id, includePrerelease, architecture, token);
        return DefaultHandler<VersionsResponse>(result).Data;
    }

    /// <summary>
    /// Returns the first matching entry, or null when the response Data is empty; any further
    /// entries are ignored.
    /// </summary>
    public async Task<MetadataResult?> GetMetadataAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<MetadataResponse> result = await _searchClient.MetadataAsync(id, version, architecture, token);
        return DefaultHandler<MetadataResponse>(result).Data.FirstOrDefault();
    }

    /// <summary>
    /// Parses the version with SemVersionStyles.Any, so lenient forms such as "1.2" are accepted as
    /// 1.2.0, and a string that cannot be parsed throws before any request is sent. Every
    /// string-version overload below follows the same pattern.
    /// </summary>
    public Task<MetadataResult?> GetMetadataAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return GetMetadataAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    /// <summary>
    /// A DownloadResult supplies the stream together with its length. Any other success gives the
    /// stream with length 0, and failures throw through DefaultHandler. The returned stream is not
    /// disposed here, so the caller owns it.
    /// </summary>
    public async Task<(Stream Stream, long Length)> DownloadPackageWithLengthAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<Stream> result = await _packageClient.DownloadPackageAsync(id, version, architecture, token);

        return result switch
        {
            DownloadResult<Stream> download => (download.Data, download.Length),
            _ => (DefaultHandler<Stream>(result), 0)
        };
    }

    public Task<(Stream Stream, long Length)> DownloadPackageWithLengthAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DownloadPackageWithLengthAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    /// <summary>
    /// Drops the length returned by the WithLength variant.
    /// </summary>
    public async Task<Stream> DownloadPackageAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        return (await DownloadPackageWithLengthAsync(id, version, architecture, token)).Stream;
    }

    public Task<Stream> DownloadPackageAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DownloadPackageAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    /// <summary>
    /// Uses the same length handling as the package download, for the rbspec download.
    /// </summary>
    public async Task<(Stream Stream, long Length)> DownloadRbspecWithLengthAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<Stream> result = await _packageClient.DownloadRbspecAsync(id, version, architecture, token);

        return result switch
        {
            DownloadResult<Stream> download => (download.Data, download.Length),
            _ => (DefaultHandler<Stream>(result), 0)
        };
    }

    public Task<(Stream Stream, long Length)> DownloadRbspecWithLengthAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DownloadRbspecWithLengthAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    public async Task<Stream> DownloadRbspecAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        return (await DownloadRbspecWithLengthAsync(id, version, architecture, token)).Stream;
    }

    public Task<Stream> DownloadRbspecAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DownloadRbspecAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    /// <summary>
    /// Uses the same length handling again, for the readme.
    /// </summary>
    public async Task<(Stream Stream, long Length)> DownloadReadmeWithLengthAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<Stream> result = await _packageClient.DownloadReadmeAsync(id, version, architecture, token);
        
        return result switch
        {
            DownloadResult<Stream> download => (download.Data, download.Length),
            _ => (DefaultHandler<Stream>(result), 0)
        };
    }

    public Task<(Stream Stream, long Length)> DownloadReadmeWithLengthAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DownloadReadmeWithLengthAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    public async Task<Stream> DownloadReadmeAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        return (await DownloadReadmeWithLengthAsync(id, version, architecture, token)).Stream;
    }

    public Task<Stream> DownloadReadmeAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DownloadReadmeAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    /// <summary>
    /// Returns the server's answer unwrapped; transport or HTTP failures throw an RbpacException
    /// rather than returning false.
    /// </summary>
    public async Task<bool> HasReadmeAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<bool> result = await _packageClient.HasReadmeAsync(id, version, architecture, token);
        return DefaultHandler<bool>(result);
    }

    public Task<bool> HasReadmeAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return HasReadmeAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    /// <summary>
    /// The path and stream overloads both return the publish client's boolean unwrapped and throw
    /// an RbpacException on failure.
    /// </summary>
    public async Task<bool> PublishPackageAsync(string rbpkgPath, CancellationToken token = default)
    {
        Result<bool> result = await _publishClient.PublishPackageAsync(rbpkgPath, token);
        return DefaultHandler<bool>(result);
    }

    public async Task<bool> PublishPackageAsync(Stream rbpkgStream, CancellationToken token = default)
    {
        Result<bool> result = await _publishClient.PublishPackageAsync(rbpkgStream, token);
        return DefaultHandler<bool>(result);
    }

    /// <summary>
    /// Delete, unlist and relist share one shape: each forwards to the publish client and unwraps
    /// its boolean, and its string overload parses the version leniently.
    /// </summary>
    public async Task<bool> DeletePackageAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<bool> result = await _publishClient.DeletePackage(id, version, architecture, token);
        return DefaultHandler<bool>(result);
    }

    public Task<bool> DeletePackageAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return DeletePackageAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    public async Task<bool> UnlistPackageAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<bool> result = await _publishClient.UnlistPackage(id, version, architecture, token);
        return DefaultHandler<bool>(result);
    }

    public Task<bool> UnlistPackageAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return UnlistPackageAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }

    public async Task<bool> RelistPackageAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default)
    {
        Result<bool> result = await _publishClient.RelistPackage(id, version, architecture, token);
        return DefaultHandler<bool>(result);
    }

    public Task<bool> RelistPackageAsync(string id, string version, Architecture architecture, CancellationToken token = default)
    {
        return RelistPackageAsync(id, SemVersion.Parse(version, SemVersionStyles.Any), architecture, token);
    }
}
