using System.IO.Abstractions;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Xunit;

namespace RICBox.Tests.Updater;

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
        using (var db = OpenDatabase())
        {
            await new PackageService(db, new FileSystem()).QueuePackageAsync(path);
            if (exitCode == RbpkgInstaller.ExitCode.RbpkgNotFound)
                File.Delete(path);
            var trusted = exitCode == RbpkgInstaller.ExitCode.BadSignature
                ? new Ed25519PrivateKeyParameters(new SecureRandom()).GeneratePublicKey().GetEncoded()
                : PublicKey;

            var installer = new RbpkgInstaller(new PackageService(db, new FileSystem()));
            installer.Start(new RbpkgInstallerOptions { PublicKeys = [trusted] });
            for (var wait = 0; installer.IsRunning && wait < 600; wait++)
                await Task.Delay(100);
            Assert.False(installer.IsRunning);
        }

        using var check = OpenDatabase();
        var package = Assert.Single(check.Packages);
        Assert.Equal((PackageState.Error, (int)exitCode), (package.State, package.ExitCode));
    }
}
