/*
 * Declares the public client surface for downloading, querying, publishing and managing packages.
 * Most operations come in pairs taking either a SemVersion or a version string. The download
 * operations also come in variants that return the stream together with a length. Unlike the
 * internal clients, members return plain values and lists rather than Result wrappers.
 */
using Rbpac.Packaging;
using Rbpac.Protocol.Models;
using Semver;

namespace Rbpac.Protocol;

public interface IRbpacClient
{
    string ApiUrl { get; }
    string ApiKey { get; }

    #region Package

    /// <summary>
    /// The named tuple elements let callers write result.Stream and result.Length, or deconstruct
    /// both.
    /// </summary>
    Task<(Stream Stream, long Length)> DownloadPackageWithLengthAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    /// <summary>
    /// Same operation as the overload above, but with the version given as text rather than a
    /// SemVersion.
    /// </summary>
    Task<(Stream Stream, long Length)> DownloadPackageWithLengthAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    Task<Stream> DownloadPackageAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Stream> DownloadPackageAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    Task<(Stream Stream, long Length)> DownloadRbspecWithLengthAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<(Stream Stream, long Length)> DownloadRbspecWithLengthAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    Task<Stream> DownloadRbspecAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Stream> DownloadRbspecAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    Task<(Stream Stream, long Length)> DownloadReadmeWithLengthAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<(Stream Stream, long Length)> DownloadReadmeWithLengthAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    Task<Stream> DownloadReadmeAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<Stream> DownloadReadmeAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    /// <summary>
    /// Returns the dependents as a list rather than the DependentsResponse model that
    /// ISearchClient.DependentsAsync yields.
    /// </summary>
    Task<IReadOnlyList<PackageDependent>> GetDependentsAsync(string id, CancellationToken token = default);
    /// <summary>
    /// Defaults match ISearchClient.VersionsAsync: prerelease off and architecture null when the
    /// optional arguments are omitted.
    /// </summary>
    Task<IReadOnlyList<VersionResult>> GetVersionsAsync(string id, bool includePrerelease = false, Architecture? architecture = null, CancellationToken token = default);
    /// <summary>
    /// Architecture is required here, matching the architecture segment in the metadata path.
    /// </summary>
    Task<MetadataResult> GetMetadataAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<MetadataResult> GetMetadataAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    Task<bool> HasReadmeAsync(string id, SemVersion version, Architecture architecture, CancellationToken token = default);
    Task<bool> HasReadmeAsync(string id, string version, Architecture architecture, CancellationToken token = default);

    #endregion

    #region Publish

    /// <summary>
    /// Parameters mirror IPublishClient.PublishPackageAsync, but the result is a plain bool rather
    /// than Result&lt;bool&gt;.
    /// </summary>
    Task<bool> PublishPackageAsync(Stream rbpkgStream, CancellationToken token = default);
    Task<bool> PublishPackageAsync(string rbpkgPath, CancellationToken token = default);

    #endregion

    #region Search

    /// <summary>
    /// Omits paging. The other overload takes skip and take explicitly, whereas ISearchClient
    /// defaults them to 0 and 20.
    /// </summary>
    Task<IReadOnlyList<SearchResult>> SearchAsync(string query, bool includePrerelease = false,
        Architecture? architecture = null, CancellationToken token = default);

    Task<IReadOnlyList<SearchResult>> SearchAsync(string query, int skip, int take,
        bool includePrerelease = false, Architecture? architecture = null, CancellationToken token = default);

    #endregion

    #region Management

    /// <summary>
    /// Delete, unlist and relist each take a package identity of id, version and architecture,
    /// matching the three path segments PublishClient builds.
    /// </summary>
    Task<bool> DeletePackageAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default);

    Task<bool> DeletePackageAsync(string id, string version, Architecture architecture,
        CancellationToken token = default);

    Task<bool> UnlistPackageAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default);

    Task<bool> UnlistPackageAsync(string id, string version, Architecture architecture,
        CancellationToken token = default);

    Task<bool> RelistPackageAsync(string id, SemVersion version, Architecture architecture,
        CancellationToken token = default);

    Task<bool> RelistPackageAsync(string id, string version, Architecture architecture,
        CancellationToken token = default);

    #endregion
}
