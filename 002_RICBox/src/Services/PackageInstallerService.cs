/*
 * Queues rbpkg packages for installation and hands the queue to a separate updater process when
 * the app shuts down. Local files and downloaded packages are checked against the "rbpkg" public
 * keys and then queued through the package service. InstallNow sets the restart flag and publishes
 * ShutdownApp. The ShuttingDown handler then launches the updater, connects to it over a named
 * pipe and invokes Start with that flag. On a later run, NotifyAndClearInstallerStatus reports
 * what was installed or failed and clears those records.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Text;
using System.Threading;
using NLog;
using PipeMethodCalls;
using PipeMethodCalls.NetJson;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.IO;
using Rbpac.Packaging;
using Rbpac.Packaging.Crypto;
using Rbpac.Protocol;
using Rbpac.Protocol.Models;
using RICBox.Events;
using RICBox.UI.WPF.Core;
using RICBox.Updater.Common;
using RICBox.Updater.Common.Services;
using Semver;

namespace RICBox.Services;

public class PackageInstallerService : IPackageInstallerService, IHandleEvent<ShuttingDown>
{
	private readonly IEventAgg _eventAgg;
	private readonly IFileSystem _fileSystem;
	private readonly IProcessManager _processManager;
	private readonly IPublicKeyProvider _publicKeyProvider;
	private readonly IRICBoxSettings _ricboxSettings;
	private readonly Func<IRbpacClient> _rbpacClientFactory;

	private readonly IPackageService _packageService;
	private readonly IMessageBoxService _messageBoxService;
	private readonly INavigationController _navigationController;

	internal static readonly string UpdaterProcessName = "RICBox.Updater";
	private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

	private Architecture CurrentArchitecture => System.Environment.Is64BitProcess ? Architecture.x64 : Architecture.x86;
	/// <summary>
	/// Set only by InstallNow; Handle passes it to the updater as StartRICBoxAfterUpdates, so an
	/// ordinary shutdown leaves it false.
	/// </summary>
	private bool _restartRICBox;
	/// <summary>
	/// Created by the first online download and reused by later ones; it is disposed and reset to
	/// null when a download is cancelled.
	/// </summary>
	private TemporaryDirectory? _tempDir;

	public PackageInstallerService(IEventAgg eventAgg, IFileSystem fileSystem, IProcessManager processManager,
		IPublicKeyProvider publicKeyProvider, IRICBoxSettings ricboxSettings, Func<IRbpacClient> rbpacClientFactory,
		IPackageService packageService, IMessageBoxService messageBoxService, INavigationController navigationController)
	{
		_eventAgg = eventAgg;
		_fileSystem = fileSystem;
		_processManager = processManager;
		_publicKeyProvider = publicKeyProvider;
		_ricboxSettings = ricboxSettings;
		_rbpacClientFactory = rbpacClientFactory;
		_packageService = packageService;
		_messageBoxService = messageBoxService;
		_navigationController = navigationController;

		_eventAgg.Subscribe(this);
	}

	public void Handle(ShuttingDown e)
	{
		// Ricbox app is shutting down
		if (_packageService.QueuedPackages.Any())
		{
			Logger.Debug($"{_packageService.QueuedPackages.Count()} packages queued for install");

			try
			{
				// GetResult blocks the shutdown handler until the updater is running and Start has
				// been invoked. Inside Task.Run the awaits continue on the thread pool, not on the
				// calling thread.
				Task.Run(async () =>
				{
					using var client = await CreatePipeClient();
					await StartInstall(client, _restartRICBox);
				}).GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				// A failure here, such as the updater not starting or the 3-minute pipe timeout,
				// is logged and swallowed so shutdown can continue.
				Logger.Error(ex, "Unable to start the updater");
			}
		}
	}

	public async Task<List<(string PackageId, SemVersion NewVersion)>> CheckForUpdatesAsync(CancellationToken token)
	{
		var packagesWithUpdates = new List<(string packageId, SemVersion newVersion)>();
		var client = _rbpacClientFactory();

		// Convert to dictionary to avoid multiple enumeration and unnecessary searches
		var installedPackages = _packageService.InstalledPackages.ToDictionary(k => k.Id, v => v);

		if (installedPackages.Count == 0)
		{
			return packagesWithUpdates;
		}

		var tasks = new List<Task<IReadOnlyList<SearchResult>>>();
		try
		{
			// Build a list of tasks to run concurrently
			foreach (var packageId in installedPackages.Keys)
			{
				// One concurrent search per installed package; the prerelease setting and the
				// current process architecture decide which versions the server returns.
				tasks.Add(client.SearchAsync(packageId, _ricboxSettings.SearchAndNotifyPrereleaseVersions, CurrentArchitecture, token));
			}

			// If any search throws, the catches below return an empty list, even when other
			// searches succeeded.
			await Task.WhenAll(tasks); // Wait for all tasks to finish
		}
		catch (OperationCanceledException)
		{
			return packagesWithUpdates;
		}
		catch (RbpkgException ex)
		{
			Logger.Error(ex, "Error when checking for rbpkg updates");
			return packagesWithUpdates;
		}
		catch (AggregateException ex)
		{
			Logger.Error(ex, "Error when checking for rbpkg updates");
			return packagesWithUpdates;
		}

		// Gather results and filter out unnecessary ones
		var searchResults = tasks
			.Where(t => t.IsCompletedSuccessfully) // Skip failed tasks
			.Where(t => t.Result.Any())
			.SelectMany(t => t.Result)
			.Where(x => installedPackages.ContainsKey(x.Id))
			.DistinctBy(r => r.Id); // Avoid processing duplicate package IDs

		// Each Id maps to the first listed version whose architecture matches the installed copy,
		// or to null when none matches.
		var newestReleases = searchResults
			.ToDictionary(k => k.Id, v => v.Versions
				.Where(x => x.Architecture == installedPackages[v.Id].Architecture)
				.Select(x => x.Version)
				.FirstOrDefault());

		foreach (var (packageId, newVersion) in newestReleases)
		{
			if (newVersion is null)
			{
				continue;
			}

			var installedVersion = installedPackages[packageId].Version;
			// Example: installed 1.2.0 and found 1.3.0-beta gives a positive comparison, so it is
			// reported. Found 1.2.0 gives 0, so it is skipped.
			if (newVersion.ComparePrecedenceTo(installedVersion) > 0)
			{
				packagesWithUpdates.Add((packageId, newVersion));
			}
		}

		return packagesWithUpdates;
	}

	[ExcludeFromCodeCoverage]
	public void InstallNow()
	{
		if (!_packageService.QueuedPackages.Any())
		{
			throw new InvalidOperationException("No rbpkgs are queued for install");
		}

		_restartRICBox = true;
		_eventAgg.Publish(new ShutdownApp());
	}

	public async Task EnqueueLocalPackageAsync(params string[] rbpkgPaths)
	{
		// The query is lazy and is evaluated twice: once by Any and once by the message join.
		var missingFiles = rbpkgPaths.Where(x => !_fileSystem.File.Exists(x));
		if (missingFiles.Any())
		{
			throw new FileNotFoundException("rbpkg(s) not found: " + string.Join(", ", missingFiles));
		}

		// When verification runs, one bad signature throws before the loop, so none of the given
		// paths are queued.
		if (!_ricboxSettings.IgnoreManualRbpkgSignature)
		{
			await VerifyRbpkgs(rbpkgPaths);
		}

		foreach (var path in rbpkgPaths)
		{
			// Paths already in the queue are skipped, so repeated calls do not queue the same
			// package twice.
			if (!await _packageService.IsRbpkgQueuedAsync(path, _fileSystem))
			{
				await _packageService.QueuePackageAsync(path);
				Logger.Info("Enqueued local for install: " + path);
			}
		}
	}

	public async Task EnqueueOnlinePackageAsync(string id, SemVersion version, Architecture architecture)
	{
		_tempDir ??= new TemporaryDirectory(_fileSystem);
		// The file name uses only the id, so a later download of the same id into the same temp
		// directory overwrites it.
		var rbpkgFilename = _fileSystem.Path.Combine(_tempDir.Directory, id + ".rbpkg");
		var client = _rbpacClientFactory();

		if (_packageService.IsRbpkgQueued(id, version, architecture))
		{
			return;
		}

		try
		{
			var progress = new Progress<long>();
			using var cts = new CancellationTokenSource();
			var (packageStream, length) = await client.DownloadPackageWithLengthAsync(id, version, architecture, cts.Token);
			using var downloadStream = packageStream;
			// The one-second delay keeps WhenAll waiting at least that long. It shares the token,
			// so a cancel from the dialog also ends it with OperationCanceledException.
			var resetEvent = Task.Delay(1000, cts.Token);
			var downloadTask = Task.Run(async () =>
			{
				using var fileStream = _fileSystem.FileStream.Create(rbpkgFilename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
				await packageStream.CopyToWithProgressAsync(fileStream, progress, cancellationToken: cts.Token);
			});

			// The dialog gets cts.Cancel as its cancel action and the server-reported length for
			// its progress.
			_navigationController.OpenDownloadProgressDialog(progress, $"Downloading {id}-{architecture}-{version}", length, cts.Cancel);
			await Task.WhenAll([resetEvent, downloadTask]);
			// This also catches a cancel that arrives after both tasks have already finished.
			cts.Token.ThrowIfCancellationRequested();
		}
		catch (OperationCanceledException)
		{
			// On cancellation the temp directory and everything in it is removed, and the method
			// returns without queuing or throwing.
			_tempDir.Dispose();
			_tempDir = null;
			return;
		}
		catch (Exception ex)
		{
			Logger.Error(ex);
			throw;
		}

		try
		{
			// Downloaded packages are always verified, whatever IgnoreManualRbpkgSignature says.
			// On failure the file is deleted and the exception propagates.
			await VerifyRbpkgs(rbpkgFilename);
		}
		catch (RbpkgException)
		{
			_fileSystem.File.Delete(rbpkgFilename);
			throw;
		}

		await _packageService.QueuePackageAsync(rbpkgFilename);
		Logger.Info("Enqueued online for install: " + rbpkgFilename);
	}

	public void NotifyAndClearInstallerStatus()
	{
		// The lists are copied once, so the counts, the message and the cleanup all work from the
		// same records.
		var pendingPackages = _packageService.PendingPackages.ToList();
		var errorPackages = _packageService.ErrorPackages.ToList();

		if (pendingPackages.Count == 0 && errorPackages.Count == 0)
		{
			return;
		}

		// Plural suffix: 1 package gives "", 2 give "s".
		var pending = pendingPackages.Count > 1 ? "s" : string.Empty;
		var errors = errorPackages.Count > 1 ? "s" : string.Empty;

		var lines = errorPackages.Select(x => FormatErrorPackage(x)).ToList();

		if (errorPackages.Count != 0)
		{
			var sb = new StringBuilder();
			sb.AppendLine($"{pendingPackages.Count} package{pending} installed.");
			// For example, with 3 pending and 1 error: "3 packages installed." then "1 package
			// failure.", followed by one line per error.
			sb.AppendLine($"{errorPackages.Count} package{errors} failure{errors}.");
			sb.AppendLine();
			sb.AppendJoin(System.Environment.NewLine, lines);

			_messageBoxService.ShowMessage(sb.ToString(), "RICBox Updates");
		}
		else
		{
			_messageBoxService.ShowMessage($"{pendingPackages.Count} package{pending} installed.", "RICBox Updates");
		}

		// Pending records are finalized only after the message is shown, and error records are
		// purged last.
		foreach (var package in pendingPackages)
		{
			_packageService.FinalizeInstall(package.Id, package.Architecture);
		}

		_packageService.PurgeErrorPackages();
	}

	internal static string FormatErrorPackage(RICBox.Updater.Common.Database.Entities.Package package)
	{
		// Uses the rbpkg file name without extension. An error message over 80 characters is cut
		// to 80 and gets "..."; a message of exactly 80 stays whole.
		var name = Path.GetFileNameWithoutExtension(package.RbpkgPath);
		var message = string.IsNullOrWhiteSpace(package.ErrorMessage)
			? string.Empty
			: package.ErrorMessage[..Math.Min(package.ErrorMessage.Length, 80)];
		if (message.Length == 80 && package.ErrorMessage!.Length > 80)
		{
			message += "...";
		}

		return $"{name} {message} ({package.ExitCode})";
	}

	private async Task<PipeClient<IRbpkgInstaller>> CreatePipeClient()
	{
		// The updater must be running before connecting, and the pipe name must match the one the
		// updater listens on.
		StartUpdaterProcess();

		var client = new PipeClient<IRbpkgInstaller>(new NetJsonPipeSerializer(), "ricbox.updater.pipe");
		client.SetLogger(s => Logger.Debug("Pipe: " + s));
		// If the connection takes longer than 3 minutes, the client is disposed and the
		// cancellation propagates to Handle.
		using var timeoutCts = new CancellationTokenSource(TimeSpan.FromMinutes(3));

		try
		{
			Logger.Debug("Attempting to connect to RICBox Updater pipe");
			await client.ConnectAsync(timeoutCts.Token);
		}
		catch (OperationCanceledException)
		{
			Logger.Error("Timed out trying to connect to updater pipe");
			client.Dispose();
			throw;
		}

		return client;
	}
	private async Task VerifyRbpkgs(params string[] rbpkgPaths)
	{
		var verifier = new PackageSigner(_fileSystem);
		var publicKeys = _publicKeyProvider.GetPublicKeys("rbpkg").Select(k => new Rbpac.Packaging.Crypto.PublicKeyProvider(k));
		// VerifyPackagesAsync returns the paths that failed; an empty result means every package
		// passed.
		var verificationFailed = await verifier.VerifyPackagesAsync(rbpkgPaths, publicKeys);

		if (verificationFailed.Count != 0)
		{
			var packageNames = verificationFailed.Select(x => _fileSystem.Path.GetFileNameWithoutExtension(x)).ToList();
			var exception = new RbpkgException("Package verification failed for the following packages: " + string.Join(", ", packageNames));
			// The failed package names are also stored in Data["packages"] for code that catches
			// the exception.
			exception.Data["packages"] = packageNames;

			Logger.Error(exception);

			throw exception;
		}
	}

	/// <summary>
	/// Copies depth-first and overwrites existing files; if the source is missing, nothing is
	/// copied.
	/// </summary>
	private static void CopyFilesRecursively(IDirectoryInfo source, IDirectoryInfo target)
	{
		if (!source.Exists)
		{
			return;
		}

		foreach (var subdirectory in source.GetDirectories())
		{
			CopyFilesRecursively(subdirectory, target.CreateSubdirectory(subdirectory.Name));
		}

		foreach (var file in source.GetFiles())
		{
			file.CopyTo(Path.Combine(target.FullName, file.Name), true);
		}
	}

	private void StartUpdaterProcess()
	{
		// Any running updater is killed first, so the pipe connects to a fresh instance.
		if (_processManager.IsRunning(UpdaterProcessName))
		{
			_processManager.Kill(UpdaterProcessName);
		}

		// If RICBox itself is queued, its package is extracted into a freshly wiped tmp folder,
		// and the updater runs from the new package's "contents" folder.
		var ricboxPackage = _packageService.QueuedPackages.FirstOrDefault(x => x.Id == "RICBox");
		string tempUpdaterPath;
		if (ricboxPackage is not null)
		{
			string root = Path.Join(DefaultPaths.RICBoxDataPath, "tmp", "ricbox");
			if (_fileSystem.Directory.Exists(root))
			{
				_fileSystem.Directory.Delete(root, true);
			}

			_fileSystem.Directory.CreateDirectory(root);

			ZipFile.ExtractToDirectory(ricboxPackage.RbpkgPath, root);

			tempUpdaterPath = Path.Combine(root, "contents");
		}
		else
		{
			// Otherwise the updater is expected next to the current executable.
			tempUpdaterPath = Path.GetDirectoryName(System.Environment.ProcessPath)!;
		}

		Logger.Debug("Starting RICBox updater process");
		var updaterPath = Path.Join(tempUpdaterPath, UpdaterProcessName + ".exe");
		_processManager.Start(new ProcessStartInfo
		{
			FileName = "cmd.exe",
			Arguments = "/Q /C start /B \"\" \"" + updaterPath + "\"", // This launches the updater detached from the current process
			UseShellExecute = false,
			CreateNoWindow = true,
		});

		// Checks every 5 ms for up to 3 minutes, then throws ApplicationException if the process
		// never shows as running.
		var timeoutCts = new CancellationTokenSource(TimeSpan.FromMinutes(3));
		try
		{
			while (!timeoutCts.IsCancellationRequested)
			{
				// Wait for the updater to be ready
				Thread.Sleep(TimeSpan.FromMilliseconds(5));
				if (_processManager.IsRunning(UpdaterProcessName))
				{
					Logger.Debug("RICBox updater started");
					return;
				}
			}

			if (timeoutCts.IsCancellationRequested)
			{
				throw new ApplicationException("RICBox updater process did not start");
			}
		}
		finally
		{
			timeoutCts.Dispose();
		}
	}

	private Task StartInstall(PipeClient<IRbpkgInstaller> client, bool restartRICBox)
	{
		Logger.Debug("Starting RICBox updater");
		// The updater waits for RICBox to exit with no time limit. Signature checking follows the
		// same setting as local enqueueing, and the same "rbpkg" keys are passed on.
		return client.InvokeAsync(x => x.Start(new RbpkgInstallerOptions
		{
			WaitForRICBoxToExit = true,
			WaitTimeoutTimeSpan = TimeSpan.MaxValue,
			StartRICBoxAfterUpdates = restartRICBox,
			VerifyPackageSignatures = !_ricboxSettings.IgnoreManualRbpkgSignature,
			PublicKeys = _publicKeyProvider.GetPublicKeys("rbpkg"),
		}));
	}
}
