/*
 * Uploads package files and changes a published package's state on the server through the shared
 * RbpacHttpClient. A file path is checked for existence and extension, opened read-only and passed
 * to the stream overload, which PUTs the raw bytes to "package". Delete, unlist and relist target
 * the same package/id/version/architecture path and differ only in HTTP verb: DELETE, PATCH and
 * POST. Each callback reports the response's success status as a SuccessResult<bool>.
 */
using Rbpac.Packaging;
using Semver;
using System.IO.Abstractions;

namespace Rbpac.Protocol.Clients;

internal interface IPublishClient
{
    Task<Result<bool>> PublishPackageAsync(string rbpkgPath, CancellationToken token = default);
    Task<Result<bool>> PublishPackageAsync(Stream rbpkgStream, CancellationToken token = default);
    Task<Result<bool>> DeletePackage(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Result<bool>> UnlistPackage(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Result<bool>> RelistPackage(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
}

internal class PublishClient : IPublishClient
{
    private static readonly string _endpoint = "package";
    private readonly IFileSystem _fileSystem;
    private readonly RbpacHttpClient _rbpacHttpClient;

    public PublishClient(IFileSystem fileSystem, RbpacHttpClient rbpacHttpClient)
    {
        _fileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
        _rbpacHttpClient = rbpacHttpClient ?? throw new ArgumentNullException(nameof(rbpacHttpClient));
    }

    public async Task<Result<bool>> PublishPackageAsync(string rbpkgPath, CancellationToken token = default)
    {
        var fileInfo = _fileSystem.FileInfo.FromFileName(rbpkgPath);
        // Both local checks throw instead of returning a Result, unlike the HTTP send below, which
        // yields one.
        if (!fileInfo.Exists)
        {
            throw new FileNotFoundException($"rbpkg ({rbpkgPath}) not found", rbpkgPath);
        }

        // Extension includes the leading dot and is compared by exact string equality, so an
        // extension in different letter case is rejected.
        if (fileInfo.Extension != Rbspec.PackageFileExtension)
        {
            throw new IOException("file must be an rbpkg");
        }

        // The using declaration disposes the stream only after the awaited upload has finished, so
        // the request body stays readable during the send.
        using var fs = _fileSystem.FileStream.Create(rbpkgPath, FileMode.Open, FileAccess.Read);
        return await PublishPackageAsync(fs, token);
    }

    public async Task<Result<bool>> PublishPackageAsync(Stream rbpkgStream, CancellationToken token = default)
    {
        var req = new HttpRequestMessage(HttpMethod.Put, _endpoint);
        // The body is the caller's stream as given; no content type header is set here.
        req.Content = new StreamContent(rbpkgStream);

        return await _rbpacHttpClient.SendAsync(req, response =>
        {
            return Task.FromResult<Result<bool>>(new SuccessResult<bool>(response.IsSuccessStatusCode));
        }, token);
    }

    public async Task<Result<bool>> DeletePackage(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        var path = BuildUri(id, version, architecture);

        var req = new HttpRequestMessage(HttpMethod.Delete, path);
        return await _rbpacHttpClient.SendAsync(req, response =>
        {
            return Task.FromResult<Result<bool>>(new SuccessResult<bool>(response.IsSuccessStatusCode));
        }, token);
    }

    public async Task<Result<bool>> UnlistPackage(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        var path = BuildUri(id, version, architecture);

        // Unlist and relist use PATCH and POST on the same path, so the verb alone selects the
        // action.
        var req = new HttpRequestMessage(HttpMethod.Patch, path);
        return await _rbpacHttpClient.SendAsync(req, response =>
        {
            return Task.FromResult<Result<bool>>(new SuccessResult<bool>(response.IsSuccessStatusCode));
        }, token);
    }

    public async Task<Result<bool>> RelistPackage(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default)
    {
        var path = BuildUri(id, version, architecture);

        var req = new HttpRequestMessage(HttpMethod.Post, path);
        return await _rbpacHttpClient.SendAsync(req, response =>
        {
            return Task.FromResult<Result<bool>>(new SuccessResult<bool>(response.IsSuccessStatusCode));
        }, token);
    }

    /// <summary>
    /// Produces the same path as ClientHelpers.BuildUri with the "package" endpoint. E.g. id "a/b"
    /// escapes to "a%2Fb", so it stays one segment.
    /// </summary>
    private string BuildUri(string id, SemVersion version, Architecture architecture)
    {
        var pkgId = Uri.EscapeDataString(id);
        var pkgVersion = Uri.EscapeDataString(version.ToString());
        var pkgArch = Uri.EscapeDataString(architecture.ToString());
        return $"{_endpoint}/{pkgId}/{pkgVersion}/{pkgArch}";
    }
}
