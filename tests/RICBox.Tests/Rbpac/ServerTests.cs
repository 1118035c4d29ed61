/*
 * Runs RbpacServer in-process and checks the client against it: publishing, case-insensitive
 * search with and without prereleases, version lists, metadata, download of the package and
 * readme, delete, and the errors for unknown ids and for files that are not .rbpkg. The fixture is
 * created once per class through IClassFixture, so every test shares one server, one store and one
 * client. Each test therefore uses its own package id so that the tests do not see each other's
 * packages.
 */
using Xunit;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using Rbpac.Packaging;
using Rbpac.Protocol;
using Rbpac.Protocol.Exceptions;

namespace RICBox.Tests.Rbpac;

/// <summary>
/// Runs the package server stand-in in-process on a free loopback port, storing into a temp folder.
/// </summary>
public sealed class RbpacServerFixture : IAsyncLifetime
{
    /// <summary>
    /// Assigned in InitializeAsync, which xUnit calls before any test uses the fixture.
    /// </summary>
    private WebApplication _app = null!;

    public string Folder { get; } = Directory.CreateTempSubdirectory("rbpac-server").FullName;
    public RbpacClient Client { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // Binding to port 0 lets the OS choose a free port; the listener is stopped again so that
        // the server can bind to that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // Packages go into a "store" subfolder, while the tests write their package files directly
        // into Folder.
        _app = RbpacServer.Program.Create(port, Path.Combine(Folder, "store"));
        await _app.StartAsync();
        Client = new RbpacClient($"http://127.0.0.1:{port}/");
    }

    public async Task DisposeAsync()
    {
        // The app is disposed before its folder is deleted, so the server no longer uses the store
        // when it is removed.
        await _app.DisposeAsync();
        Directory.Delete(Folder, true);
    }
}

public class ServerTests(RbpacServerFixture server) : IClassFixture<RbpacServerFixture>
{
    private readonly RbpacClient _client = server.Client;

    [Fact]
    public async Task Published_IsFoundBySearchVersionsAndMetadata()
    {
        Assert.True(await _client.PublishPackageAsync(await TestPackages.PackAsync(server.Folder, "alpha", "1.0.0", "# Alpha")));
        Assert.True(await _client.PublishPackageAsync(await TestPackages.PackAsync(server.Folder, "alpha", "1.1.0-beta.1")));

        // Without includePrerelease the search returns only the release, 1.0.0, and not
        // 1.1.0-beta.1.
        var release = Assert.Single(await _client.SearchAsync("alpha"));
        Assert.Equal("1.0.0", release.Version.ToString());
        // Searching for "ALPHA" still finds "alpha"; with prereleases included, versions are
        // listed newest first, so the beta comes before 1.0.0.
        var prerelease = Assert.Single(await _client.SearchAsync("ALPHA", includePrerelease: true, Architecture.x64));
        Assert.Equal(["1.1.0-beta.1", "1.0.0"], prerelease.Versions.Select(v => v.Version.ToString()));

        var versions = await _client.GetVersionsAsync("alpha", includePrerelease: true);
        Assert.Equal(["1.1.0-beta.1", "1.0.0"], versions.Select(v => v.Version.ToString()));

        var metadata = await _client.GetMetadataAsync("alpha", "1.0.0", Architecture.x64);
        // Only 1.0.0 was packed with readme text, so HasReadme is true, and the title comes from
        // the pack helper.
        Assert.Equal(("alpha title", true, false), (metadata!.Title, metadata.HasReadme, metadata.IsPrerelease));
    }

    [Fact]
    public async Task Download_GivesBackPackageAndReadme()
    {
        var path = await TestPackages.PackAsync(server.Folder, "bravo", "2.0.0", "# Bravo");
        await _client.PublishPackageAsync(path);

        var (stream, length) = await _client.DownloadPackageWithLengthAsync("bravo", "2.0.0", Architecture.x64);
        using var package = new MemoryStream();
        await stream.CopyToAsync(package);
        Assert.Equal(await File.ReadAllBytesAsync(path), package.ToArray());
        // The reported length must equal the number of bytes the stream actually delivered.
        Assert.Equal(package.Length, length);

        using var readme = new StreamReader(await _client.DownloadReadmeAsync("bravo", "2.0.0", Architecture.x64));
        Assert.Equal("# Bravo", await readme.ReadToEndAsync());
    }

    [Fact]
    public async Task Delete_RemovesThePackage()
    {
        await _client.PublishPackageAsync(await TestPackages.PackAsync(server.Folder, "charlie"));

        // 1.0.0 is the version the pack helper uses when none is given.
        Assert.True(await _client.DeletePackageAsync("charlie", "1.0.0", Architecture.x64));

        Assert.Null(await _client.GetMetadataAsync("charlie", "1.0.0", Architecture.x64));
        Assert.Empty(await _client.SearchAsync("charlie"));
    }

    [Fact]
    public async Task UnknownId_Fails()
    {
        // The two calls fail in different ways: the download throws the message "Package not
        // found", while the delete error contains the HTTP status.
        var download = await Assert.ThrowsAsync<RbpacException>(() => _client.DownloadPackageAsync("unknown", "1.0.0", Architecture.x64));
        Assert.Equal("Package not found", download.Message);
        var delete = await Assert.ThrowsAsync<RbpacException>(() => _client.DeletePackageAsync("unknown", "1.0.0", Architecture.x64));
        Assert.Contains("404 (NotFound)", delete.Message);
    }

    [Fact]
    public async Task Publish_FileThatIsNoRbpkg_Throws()
    {
        var path = await TestPackages.PackAsync(server.Folder, "delta");
        var zip = Path.ChangeExtension(path, ".zip");
        File.Copy(path, zip);

        // The bytes are a valid package and only the extension differs, yet publishing throws
        // IOException.
        await Assert.ThrowsAsync<IOException>(() => _client.PublishPackageAsync(zip));
    }
}
