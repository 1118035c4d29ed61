/*
 * Fetches a package's file, rbspec or readme over HTTP, and checks whether a readme exists. Each
 * public method builds a path under "package" through ClientHelpers.BuildUri and appends a
 * resource suffix. It then hands a GET to the shared RbpacHttpClient with a callback that turns
 * the response into a Result. The three downloads share GetResult, which wraps the body stream
 * with its length and turns a 404 error into a plain error result.
 */
using System.Net;
using Rbpac.Packaging;
using Semver;

namespace Rbpac.Protocol.Clients;

internal interface IPackageClient
{
    Task<Result<Stream>> DownloadPackageAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Result<Stream>> DownloadRbspecAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Result<Stream>> DownloadReadmeAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Result<bool>> HasReadmeAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
}

internal class PackageClient : IPackageClient
{
    private static readonly string _endpoint = "package";
    private readonly RbpacHttpClient _rbpacHttpClient;

    public PackageClient(RbpacHttpClient rbpacHttpClient)
    {
        _rbpacHttpClient = rbpacHttpClient ?? throw new ArgumentNullException(nameof(rbpacHttpClient));
    }

    public async Task<Result<Stream>> DownloadPackageAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        // E.g. id "my pkg" with version 1.2.0 gives package/my%20pkg/1.2.0/<architecture>/rbpkg.
        var uri = $"{ClientHelpers.BuildUri(_endpoint, id, version, architecture)}/rbpkg";

        return await GetResult(uri, token);
    }

    public async Task<Result<Stream>> DownloadRbspecAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        var uri = $"{ClientHelpers.BuildUri(_endpoint, id, version, architecture)}/rbspec";

        return await GetResult(uri, token);
    }

    public async Task<Result<Stream>> DownloadReadmeAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        var uri = $"{ClientHelpers.BuildUri(_endpoint, id, version, architecture)}/readme";

        return await GetResult(uri, token);
    }

    public async Task<Result<bool>> HasReadmeAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        var uri = $"{ClientHelpers.BuildUri(_endpoint, id, version, architecture)}/readme";
        var req = new HttpRequestMessage(HttpMethod.Get, uri);
        // Only the headers are awaited before the callback runs, and the callback looks at nothing
        // but the success status.
        var result = await _rbpacHttpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, response =>
        {
            return Task.FromResult<Result<bool>>(new SuccessResult<bool>(response.IsSuccessStatusCode));
        }, token);
        // A 404 that comes back as an HttpErrorResult means the readme is absent, so it becomes a
        // successful false rather than an error. Other errors pass through unchanged.
        if (result is HttpErrorResult<bool> { StatusCode: HttpStatusCode.NotFound })
        {
            return new SuccessResult<bool>(false);
        }
        return result;
    }

    private async Task<Result<Stream>> GetResult(string uri, CancellationToken token)
    {
        var req = new HttpRequestMessage(HttpMethod.Get, uri);
        var result = await _rbpacHttpClient.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, async response =>
        {
            // A missing Content-Length header yields length 0, so this value alone cannot tell an
            // unknown length from an empty body.
            var contentLength = response.Content.Headers.ContentLength ?? 0;
            var stream = await response.Content.ReadAsStreamAsync();
            Result<Stream> streamResult = stream == null ? new ErrorResult<Stream>("Content stream is null") : new DownloadResult<Stream>(stream, contentLength);
            return streamResult;
        }, token);
        // Any 404 becomes the same "Package not found" error, including for rbspec and readme
        // downloads.
        if (result is HttpErrorResult<Stream> { StatusCode: HttpStatusCode.NotFound })
        {
            return new ErrorResult<Stream>("Package not found");
        }
        return result;
    }
}
