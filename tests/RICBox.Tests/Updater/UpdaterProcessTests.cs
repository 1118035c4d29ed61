/*
 * Runs the built RICBox.Updater executable as a child process, end to end. Two packages are queued
 * into the database file the updater will open. The test connects over the named pipe, calls
 * Start, then reconnects and polls InstallationInProgress until it reports true or the process
 * exits. It finally checks the exit code, both rows and the installed files.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Runtime.CompilerServices;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Database;
using RICBox.Updater.Common.Database.Entities;
using RICBox.Updater.Common.Services;
using Xunit;

namespace RICBox.Tests.Updater;

public class UpdaterProcessTests : UpdaterTestData
{
    /// <summary>
    /// The test binaries sit in bin/&lt;configuration&gt;/&lt;framework&gt;, so for
    /// bin/Debug/net10.0 this gives "Debug".
    /// </summary>
    private static readonly string Configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;

    /// <summary>
    /// CallerFilePath gives this source file's path; three levels up from
    /// tests/RICBox.Tests/Updater is the repository root.
    /// </summary>
    private static string RepoPath(string path, [CallerFilePath] string source = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source)!, "..", "..", "..", path));

    /// <summary>
    /// As RICBox does on exit: queue the package, start RICBox.Updater, call Start over the pipe and, as a
    /// restarted RICBox does, ask InstallationInProgress on a new connection.
    /// </summary>
    [Fact]
    public async Task Updater_InstallsTheQueuedPackages_OverThePipe()
    {
        // The updater's RICBox data folder (DefaultPaths: ApplicationData, which is XDG_CONFIG_HOME here).
        var appData = Path.Combine(Dir, "appdata");
        var dataDir = Directory.CreateDirectory(Path.Combine(appData, "RICBox")).FullName;
        // The stub plug-in must already be built in the same configuration as the tests.
        var pluginDir = RepoPath(Path.Combine("stubs", "ProductPlugin", "bin", Configuration, "net10.0"));
        var rbpkg = await PackAsync("RICBox.ProductPlugin", "1.0.0", pluginDir);
        // A second package with its own RbpacMain (the plug-in's assembly) and one more file, installed in the same run.
        var extraDir = Directory.CreateDirectory(Path.Combine(Dir, "extra")).FullName;
        File.Copy(Path.Combine(pluginDir, "RICBox.ProductPlugin.dll"), Path.Combine(extraDir, "RICBox.ProductPlugin.dll"));
        await File.WriteAllTextAsync(Path.Combine(extraDir, "extra.txt"), "extra");
        var extra = await PackAsync("extra", "1.0.0", extraDir);
        // The database goes where the updater will look, inside the redirected data folder.
        using (var db = OpenDatabase(Path.Combine(dataDir, RICBoxDbContextFactory.DatabaseFileName)))
        {
            var packages = new PackageService(db, new FileSystem());
            await packages.QueuePackageAsync(rbpkg);
            await packages.QueuePackageAsync(extra);
        }

        var start = new ProcessStartInfo(RepoPath(Path.Combine("011_RICBoxUpdater", "bin", Configuration, "net10.0", "RICBox.Updater")))
        {
            // Setting XDG_CONFIG_HOME points the updater's data folder at the test's temporary
            // appdata.
            Environment = { ["XDG_CONFIG_HOME"] = appData },
            RedirectStandardOutput = true,
        };
        using var updater = Process.Start(start)!;
        // Reading the redirected output keeps the child from blocking on a full output pipe.
        updater.BeginOutputReadLine();
        using (var client = new PipeClient<IRbpkgInstaller>(new NetJsonPipeSerializer(), RbpkgInstaller.PipeName))
        {
            await client.ConnectAsync(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
            // Before Start is called, no installation is reported.
            Assert.False(await client.InvokeAsync(x => x.InstallationInProgress(), default));
            await client.InvokeAsync(x => x.Start(new RbpkgInstallerOptions
            {
                WaitForRICBoxToExit = true,
                WaitTimeoutTimeSpan = TimeSpan.MaxValue,
                StartRICBoxAfterUpdates = false,
                VerifyPackageSignatures = true,
                PublicKeys = new List<byte[]> { PublicKey },
            }));
        }

        var seenInProgress = false;
        using (var client = new PipeClient<IRbpkgInstaller>(new NetJsonPipeSerializer(), RbpkgInstaller.PipeName))
        {
            await client.ConnectAsync(new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
            // Polls until an installation is seen in progress or the updater has exited.
            while (!seenInProgress && !updater.HasExited)
                seenInProgress = await client.InvokeAsync(x => x.InstallationInProgress(), default);
        }
        // A two-minute limit ends the wait with cancellation instead of hanging.
        await updater.WaitForExitAsync(new CancellationTokenSource(TimeSpan.FromMinutes(2)).Token);

        Assert.True(seenInProgress);
        Assert.Equal(0, updater.ExitCode);
        using var check = OpenDatabase(Path.Combine(dataDir, RICBoxDbContextFactory.DatabaseFileName));
        Assert.Equal(2, check.Packages.Count());
        // Both rows end Pending with exit code 0 and an empty message.
        Assert.All(check.Packages, package => Assert.Equal((PackageState.Pending, 0, ""), (package.State, package.ExitCode, package.ErrorMessage)));
        Assert.True(File.Exists(Path.Combine(dataDir, "plugins", "RICBox.ProductPlugin", "Diagrams", "main.xml")));
        // extra.txt comes from the second package, yet it is expected in the RICBox.ProductPlugin
        // folder.
        Assert.True(File.Exists(Path.Combine(dataDir, "plugins", "RICBox.ProductPlugin", "extra.txt")));
    }
}
