using System;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using JaldeVia.Core.Logging;
using Microsoft.EntityFrameworkCore;
using NLog;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Database;
using RICBox.Updater.Common.Services;

namespace RICBox.Updater;

/// <summary>
/// The updater process that RICBox starts on exit when packages are queued. It serves
/// <see cref="IRbpkgInstaller"/> on <see cref="RbpkgInstaller.PipeName"/>, and exits once the install run
/// begun by Start has ended.
/// </summary>
public static class Program
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public static async Task Main(string[] args)
    {
        Configure.ActivateDefaultConfig();

        // The same database file as RICBox (RICBoxDbContextFactory.ConfigureDatabase).
        using var db = new RICBoxDbContextFactory().CreateDbContext(args);
        db.Database.Migrate();
        var installer = new RbpkgInstaller(new PackageService(db, new FileSystem()));
        var served = new StartRecorder(installer);

        using var stop = new CancellationTokenSource();
        _ = ServeAsync(served, stop.Token);

        while (!served.Started || installer.IsRunning)
            await Task.Delay(100);

        Logger.Info("Install run ended, exiting");
        stop.Cancel();
        LogManager.Shutdown();
    }

    /// <summary>
    /// Serves one client after the other (the exiting RICBox, later a restarted one), waiting for the
    /// next while one is served.
    /// </summary>
    private static async Task ServeAsync(IRbpkgInstaller installer, CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            var server = new PipeServer<IRbpkgInstaller>(new NetJsonPipeSerializer(), RbpkgInstaller.PipeName, () => installer);
            await server.WaitForConnectionAsync(token);
            _ = server.WaitForRemotePipeCloseAsync(token).ContinueWith(_ => server.Dispose());
        }
    }

    /// <summary>
    /// Notes that Start was called, so that a run ending before it was ever seen running still ends the process.
    /// </summary>
    private sealed class StartRecorder(RbpkgInstaller installer) : IRbpkgInstaller
    {
        public bool Started { get; private set; }

        public void Start(RbpkgInstallerOptions options)
        {
            installer.Start(options);
            Started = true;
        }

        public bool InstallationInProgress() => installer.InstallationInProgress();
    }
}
