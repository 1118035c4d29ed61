/*
 * Wraps one HttpClient in a single RbpacHttpClient and hands it to the search, package and publish
 * clients, so all three share its base address, default headers and handler.
 */
using System.IO.Abstractions;
using Rbpac.Protocol.Clients;

namespace Rbpac.Protocol;

internal class RbpacClientFactory
{
    private readonly RbpacHttpClient _rbpacHttpClient;

    internal HttpClient HttpClient { get; set; }
    internal ISearchClient SearchClient { get; }
    internal IPackageClient PackageClient { get; }
    internal IPublishClient PublishClient { get; }

    internal RbpacClientFactory(
        HttpClient httpClient,
        IFileSystem? fileSystem = null)
    {
        if (httpClient == null)
        {
            throw new ArgumentNullException(nameof(httpClient));
        }

        // Without an injected file system, the publish client uses the real disk.
        fileSystem ??= new FileSystem();

        _rbpacHttpClient = new RbpacHttpClient(httpClient);

        HttpClient = httpClient;
        SearchClient = new SearchClient(_rbpacHttpClient);
        PackageClient = new PackageClient(_rbpacHttpClient);
        PublishClient = new PublishClient(fileSystem, _rbpacHttpClient);
    }
}
