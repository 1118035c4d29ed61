/*
 * Runs RbpkgInstaller in-process on queued packages and checks how each run ends in the database.
 * Failure cases break the package in one way each and expect an Error row carrying that exit code.
 * The success case builds real assemblies on disk and expects a Pending row. It then expects the
 * package's assemblies to be gone from every load context once garbage collection has run.
 */
using System.IO.Abstractions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Loader;
using Microsoft.EntityFrameworkCore;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Database;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Xunit;

namespace RICBox.Tests.Updater;

/// <summary>An install sets the process's working directory to its temp folder (Cake's), so installs run alone.</summary>
[CollectionDefinition("Installing", DisableParallelization = true)]
public class InstallingCollection;

/// <summary>
/// Joining the non-parallel collection keeps installs from sharing the working directory.
/// </summary>
[Collection("Installing")]
public class RbpkgInstallerTests : UpdaterTestData
{
    [Theory]
    [InlineData(RbpkgInstaller.ExitCode.RbpkgNotFound)]
    [InlineData(RbpkgInstaller.ExitCode.BadSignature)]
    [InlineData(RbpkgInstaller.ExitCode.NoEntryPoint)]
    public async Task FailedInstall_EndsInError_WithItsExitCode(RbpkgInstaller.ExitCode exitCode)
    {
        // The package holds only a text file, so it has no RbpacMain.
        var path = await PackAsync("tools");
        // The context is disposed before checking, so the assertions read what the installer saved
        // through a fresh context.
        using (var db = OpenDatabase())
        {
            await new PackageService(db, new FileSystem()).QueuePackageAsync(path);
            // Deleting the file after queuing leaves a row whose package is missing.
            if (exitCode == RbpkgInstaller.ExitCode.RbpkgNotFound)
                File.Delete(path);
            // A freshly generated key signed nothing, so the package's signature fails against it;
            // the other cases trust the real PublicKey.
            var trusted = exitCode == RbpkgInstaller.ExitCode.BadSignature
                ? new Ed25519PrivateKeyParameters(new SecureRandom()).GeneratePublicKey().GetEncoded()
                : PublicKey;

            await InstallAsync(db, trusted);
        }

        using var check = OpenDatabase();
        var package = Assert.Single(check.Packages);
        Assert.Equal((PackageState.Error, (int)exitCode), (package.State, package.ExitCode));
    }

    [Fact]
    public async Task Install_LoadsThePackageAndItsDependencyApart_AndUnloadsThem()
    {
        // The entry assembly's RbpacMain runs; its other type derives from one in a DLL the package ships.
        var contentDir = Directory.CreateDirectory(Path.Combine(Dir, "content")).FullName;
        // PersistedAssemblyBuilder writes real DLLs to disk, so the installer loads them as files,
        // as it would a shipped package.
        var dependency = new PersistedAssemblyBuilder(new AssemblyName("PackageDependency"), typeof(object).Assembly);
        var baseType = dependency.DefineDynamicModule("PackageDependency").DefineType("Base", TypeAttributes.Public);
        baseType.CreateType();
        dependency.Save(Path.Combine(contentDir, "PackageDependency.dll"));
        var entry = new PersistedAssemblyBuilder(new AssemblyName("PackageEntry"), typeof(object).Assembly);
        var module = entry.DefineDynamicModule("PackageEntry");
        var main = module.DefineType("RbpacMain", TypeAttributes.Public, typeof(RbpacTask));
        main.DefineDefaultConstructor(MethodAttributes.Public);
        main.CreateType();
        // Derived's base type lives in PackageDependency, so loading Derived needs the dependency
        // resolved from the package's own folder.
        module.DefineType("Derived", TypeAttributes.Public | TypeAttributes.Abstract, baseType).CreateType();
        entry.Save(Path.Combine(contentDir, "PackageEntry.dll"));
        var path = await PackAsync("entry", "1.0.0", contentDir);
        using (var db = OpenDatabase())
        {
            await new PackageService(db, new FileSystem()).QueuePackageAsync(path);
            await InstallAsync(db, PublicKey);
            // A successful install stops at Pending. AsNoTracking reads the row from the database
            // rather than a cached entity.
            Assert.Equal(PackageState.Pending, Assert.Single(db.Packages.AsNoTracking()).State);
        }

        Assert.DoesNotContain(AssemblyLoadContext.Default.Assemblies, a => a.GetName().Name == "PackageDependency");
        // Unloadable load contexts go away only after collection, so up to ten
        // collect-and-finalize rounds are allowed.
        for (var i = 0; i < 10 && AssemblyLoadContext.All.Any(c => c.Assemblies.Any(a => a.GetName().Name == "PackageEntry")); i++)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        Assert.DoesNotContain(AssemblyLoadContext.All.SelectMany(c => c.Assemblies), a => a.GetName().Name is "PackageEntry" or "PackageDependency");
    }

    private static async Task InstallAsync(RICBoxDbContext db, byte[] trusted)
    {
        var installer = new RbpkgInstaller(new PackageService(db, new FileSystem()));
        installer.Start(new RbpkgInstallerOptions { PublicKeys = [trusted] });
        // Polls every 100 ms for at most 600 rounds, about 60 seconds.
        for (var wait = 0; installer.IsRunning && wait < 600; wait++)
            await Task.Delay(100);
        // Fails if the installer was still running when the wait ran out.
        Assert.False(installer.IsRunning);
    }
}
