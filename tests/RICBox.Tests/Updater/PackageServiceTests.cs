/*
 * Drives PackageService against a database from OpenDatabase, checking the package row's state
 * machine. QueuePackageAsync creates or replaces a Queued row. CompleteInstall moves it to
 * Pending, and FinalizeInstall moves it to Installed. SetError marks a row Error, and
 * PurgeErrorPackages deletes those rows. Re-queuing is allowed from Queued or Installed but
 * refused from Pending or Error. Each test constructs its own service over its own context.
 */
using System.IO.Abstractions;
using Rbpac.Packaging;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Database;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Semver;
using Xunit;

namespace RICBox.Tests.Updater;

public class PackageServiceTests : UpdaterTestData
{
    private readonly RICBoxDbContext _db;
    private readonly PackageService _service;

    /// <summary>
    /// xUnit creates a new instance per test, so every test starts from the database OpenDatabase
    /// gives back.
    /// </summary>
    public PackageServiceTests()
    {
        _db = OpenDatabase();
        _service = new PackageService(_db, new FileSystem());
    }

    public override void Dispose()
    {
        // The context is disposed before the base cleanup runs.
        _db.Dispose();
        base.Dispose();
    }

    [Fact]
    public async Task Queue_AddsQueuedRow_ThatIsRbpkgQueuedFinds()
    {
        var path = await PackAsync("tools", "1.2.0");

        var package = await _service.QueuePackageAsync(path);

        // The row keeps the version from the package and the path it was queued from.
        Assert.Equal((PackageState.Queued, "1.2.0", path), (package.State, package.Version.ToString(), package.RbpkgPath));
        // Ids match regardless of case, but version and architecture must both match: the queued
        // package counts as x64 here.
        Assert.True(_service.IsRbpkgQueued("TOOLS", SemVersion.Parse("1.2.0"), Architecture.x64));
        Assert.False(_service.IsRbpkgQueued("tools", SemVersion.Parse("1.3.0"), Architecture.x64));
        Assert.False(_service.IsRbpkgQueued("tools", SemVersion.Parse("1.2.0"), Architecture.x86));
        // The path overload reads the package file itself to find the row it matches.
        Assert.True(await _service.IsRbpkgQueuedAsync(path, new FileSystem()));
        Assert.False(await _service.IsRbpkgQueuedAsync(await PackAsync("tools", "2.0.0"), new FileSystem()));
    }

    [Theory]
    [InlineData(PackageState.Queued)]
    [InlineData(PackageState.Installed)]
    public async Task Requeue_FromQueuedOrInstalled_ReplacesTheRow(PackageState state)
    {
        await _service.QueuePackageAsync(await PackAsync("tools", "1.0.0"));
        if (state == PackageState.Installed)
        {
            _service.CompleteInstall("tools", Architecture.x64);
            _service.FinalizeInstall("tools", Architecture.x64);
        }

        var package = await _service.QueuePackageAsync(await PackAsync("tools", "2.0.0"));

        // Queuing over an Installed row resets InstalledUtc to default, so no install time carries
        // over to the new version.
        Assert.Equal((PackageState.Queued, "2.0.0", default(DateTime)), (package.State, package.Version.ToString(), package.InstalledUtc));
        // One row per id and architecture: the second queue replaces the first row rather than
        // adding one.
        Assert.Single(_db.Packages);
        Assert.False(_service.IsRbpkgQueued("tools", SemVersion.Parse("1.0.0"), Architecture.x64));
    }

    [Theory]
    [InlineData(PackageState.Pending)]
    [InlineData(PackageState.Error)]
    public async Task Requeue_FromPendingOrError_Throws(PackageState state)
    {
        var path = await PackAsync("tools");
        await _service.QueuePackageAsync(path);
        if (state == PackageState.Pending)
            _service.CompleteInstall("tools", Architecture.x64);
        else
            _service.SetError("tools", Architecture.x64, "failed", (int)RbpkgInstaller.ExitCode.InstallFailed);

        // Queuing even the very same file again throws once the row is Pending or Error.
        await Assert.ThrowsAsync<InvalidOperationException>(() => _service.QueuePackageAsync(path));
    }

    [Fact]
    public async Task CompleteThenFinalize_MovesQueuedToPendingToInstalled_InThatOrderOnly()
    {
        await _service.QueuePackageAsync(await PackAsync("tools"));
        // Finalizing straight from Queued is refused; Pending must come first.
        Assert.Throws<InvalidOperationException>(() => _service.FinalizeInstall("tools", Architecture.x64));

        _service.CompleteInstall("tools", Architecture.x64);
        Assert.Single(_service.PendingPackages);
        // A second CompleteInstall on a row already Pending is refused.
        Assert.Throws<InvalidOperationException>(() => _service.CompleteInstall("tools", Architecture.x64));

        _service.FinalizeInstall("tools", Architecture.x64);
        var installed = Assert.Single(_service.InstalledPackages);
        // FinalizeInstall stamps the install time.
        Assert.NotEqual(default, installed.InstalledUtc);

        // An unknown architecture or id throws KeyNotFoundException, distinct from the wrong-state
        // InvalidOperationException.
        Assert.Throws<KeyNotFoundException>(() => _service.CompleteInstall("tools", Architecture.x86));
        Assert.Throws<KeyNotFoundException>(() => _service.FinalizeInstall("other", Architecture.x64));
    }

    [Fact]
    public async Task PurgeErrorPackages_RemovesOnlyErrorRows()
    {
        await _service.QueuePackageAsync(await PackAsync("tools"));
        await _service.QueuePackageAsync(await PackAsync("product"));
        _service.SetError("tools", Architecture.x64, "failed", (int)RbpkgInstaller.ExitCode.InstallFailed);

        // The return value counts the deleted rows; the Queued "product" row survives, and a
        // second purge finds nothing.
        Assert.Equal(1, _service.PurgeErrorPackages());
        Assert.Equal("product", Assert.Single(_db.Packages).Id);
        Assert.Equal(0, _service.PurgeErrorPackages());
    }
}
