/*
 * Start page view model that lists recent settings files and discovered tool plugins, opens either
 * through the plugin service, and checks for plugin package updates. Each activation replaces the
 * cancellation source, reloads recent files and tool plugins, and starts an update check whose
 * notification is tied to that source's token. Deactivation, and each navigation away, cancel the
 * token. This stops a pending check and dismisses a shown notification. Plugin loading runs on a
 * worker thread behind the busy overlay, which is hidden again in every case.
 */
using AsyncAwaitBestPractices.MVVM;
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins;
using JaldeVia.UI.Core.Events;
using JaldeVia.UI.Core.Services;
using JaldeVia.UI.Core.ViewModels;
using JaldeVia.UI.WPF.Common.Events;
using RICBox.Services;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Services;
using Semver;
using Stylet;

namespace RICBox.ViewModels
{
    public class HomeViewModel : Screen, IDisposable
    {
        public BindableCollection<RecentFileViewModel> RecentFiles { get; } = [];

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IEventAgg _eventAggregator;
        private readonly INavigationController _navigationController;
        private readonly IIODialogService _ioDialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IRecentFilesService _recentFilesService;
        private readonly IPluginService _pluginService;
        private readonly IPluginDiscovery _pluginDiscovery;
        private readonly IPackageInstallerService _installerService;
        /// <summary>
        /// Owned here and replaced on each activation. It is shared by the update check and the
        /// notification that check raises.
        /// </summary>
        private CancellationTokenSource? _updateCts;

        public HomeViewModel(IEventAgg eventAggregator,
                             INavigationController navigationController,
                             IIODialogService ioDialogService,
                             IMessageBoxService messageBoxService,
                             IRecentFilesService recentFilesService,
                             IPluginService pluginService,
                             IPluginDiscovery pluginDiscovery,
                             IPackageInstallerService installerService)
        {
            _eventAggregator = eventAggregator;
            _navigationController = navigationController;
            _ioDialogService = ioDialogService;
            _messageBoxService = messageBoxService;
            _recentFilesService = recentFilesService;
            _pluginService = pluginService;
            _pluginDiscovery = pluginDiscovery;
            _installerService = installerService;
            // Wraps StartToolPlugin so a bound list item can start its tool plugin, passing its
            // plugin info as the parameter.
            StartToolPluginCommand = new AsyncCommand<PluginInfo>(StartToolPlugin);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            _updateCts?.Dispose();
        }

        /// <summary>
        /// Keeps only discovered plugins flagged as tool plugins, building a new list on each call.
        /// </summary>
        private List<PluginInfo> GetToolPluginInfos() => _pluginDiscovery.DiscoveredPlugins.Where(x => x.IsToolPlugin).ToList();

        protected override void OnActivate()
        {
            base.OnActivate();

            // The previous source, cancelled on deactivation, is disposed before a new one is made
            // for this activation's check.
            _updateCts?.Dispose();
            _updateCts = new CancellationTokenSource();

            RefreshRecentFiles();
            PluginInfos = GetToolPluginInfos();
            // PluginInfos has a plain auto-property setter, so the change notification is raised
            // by hand.
            NotifyOfPropertyChange(() => PluginInfos);
            // Started without awaiting, so activation does not wait for the check. The method
            // catches its own exceptions.
            CheckAndNotifyForUpdates();
        }

        protected override void OnDeactivate()
        {
            _updateCts?.Cancel();
            base.OnDeactivate();
        }

        protected override void OnClose()
        {
            base.OnClose();
            _updateCts?.Dispose();
        }

        public IReadOnlyList<PluginInfo> PluginInfos { get; private set; } = null!;

        internal void RefreshRecentFiles()
        {
            // Builds recent file view models from the service's names. The collection is cleared
            // and refilled, not merged.
            var recentFiles = _recentFilesService.RecentFilenames.Select(x => RecentFileViewModel.FromFilename(x));
            RecentFiles.Clear();
            RecentFiles.AddRange(recentFiles);
        }

        /// <summary>
        /// Declared async void so it can be started without awaiting. Every exception, cancellation
        /// included, is caught and logged because none could reach a caller.
        /// </summary>
        private async void CheckAndNotifyForUpdates()
        {
            try
            {
                // The token comes from the source made in OnActivate, so deactivating during the
                // check cancels it.
                var updates = await _installerService.CheckForUpdatesAsync(_updateCts!.Token);
                if (updates.Count != 0)
                {
                    Logger.Debug($"Updates available: {string.Join(", ", updates)}");
                    // With one update the message names its package. With two or more it stays
                    // generic, so three updates give "Plugin updates are available.".
                    string message = updates.Count == 1 ?
                        $"{updates.First().PackageId} update is available." : "Plugin updates are available.";

                    // The notification closes on either button, after five seconds, or when this
                    // activation's token is cancelled by deactivation or navigation.
                    _eventAggregator.Publish(new Notification
                    {
                        Configure = builder => builder
                            .Accent("#1751C3")
                            .Background("#333")
                            .HasBadge("Info")
                            .HasHeader("Updates Available")
                            .HasMessage(message)
                            .Dismiss().WithButton("View", _ =>
                            {
                                // View opens the updater on the first package, even when several
                                // updates are listed.
                                _navigationController.OpenUpdaterDialog(updates.First().PackageId);
                            })
                            .Dismiss().WithButton("Later", _ =>
                            {
                            })
                            .Dismiss().WithDelay(TimeSpan.FromSeconds(5))
                            .Dismiss().WithCancellationToken(_updateCts!.Token)
                            .Animates(true)
                            .AnimationInDuration(TimeSpan.FromMilliseconds(150))
                            .AnimationOutDuration(TimeSpan.FromMilliseconds(150)),
                    });
                }
                else
                {
                    Logger.Debug("No updates available");
                }
            }
            catch (Exception x)
            {
                Logger.Error(x, "Unhandled exception checking for rbpkg updates");
            }
        }

        #region Commands

        public IAsyncCommand<PluginInfo> StartToolPluginCommand { get; }

        public void HelpMenuLog()
        {
            _navigationController.OpenLogWindow();
        }

        public void HelpMenuAbout()
        {
            _navigationController.OpenAboutDialog();
        }

        public void HelpMenuUpdater()
        {
            _navigationController.OpenUpdaterDialog();
        }

        public void HelpMenuImportProductKey()
        {
            _navigationController.OpenImportProductKeyDialog();
        }

        public void NavigateToProductSelection()
        {
            _navigationController.NavigateToProductSelection();
        }

        public void OpenExistingSettings()
        {
            // Cancelling first dismisses any shown update notification before navigating away.
            _updateCts?.Cancel();
            _navigationController.NavigateToOpenProject();
        }

        public async Task OpenRecentFile(RecentFileViewModel recentFile)
        {
            _updateCts?.Cancel();

            // The overlay stays up for the whole load, and finally hides it whether the load
            // succeeds or fails.
            _navigationController.ShowBusyOverlay();
            try
            {
                var context = await Task.Run(() =>
                {
                    // Loading from a settings file runs on a worker thread. The resulting product
                    // context is passed to the product container.
                    return _pluginService.LoadProductPluginFromSettings(recentFile.CompleteFileName);
                });

                _navigationController.NavigateToProductContainer(context);
            }
            catch (FileNotFoundException ignored) // in case it has been deleted or moved, etc
            {
                // A missing file is removed from the recent list, the list is saved and the view
                // reloaded, so the entry is not shown again.
                _messageBoxService.ShowError($"Unable to find {recentFile.FileName}.\nRemoving this file from the recent files list.", "Settings File Not Found");
                _recentFilesService.Remove(recentFile.CompleteFileName);
                _recentFilesService.Store();
                RefreshRecentFiles();
            }
            catch (PluginLoadException x)
            {
                // A plugin load failure only shows its message and leaves the recent list
                // unchanged. Other exception types propagate to the caller.
                _messageBoxService.ShowError(x.Message, "Plugin Error");
            }
            finally
            {
                _navigationController.HideBusyOverlay();
            }
        }

        private async Task StartToolPlugin(PluginInfo info)
        {
            _updateCts?.Cancel();

            _navigationController.ShowBusyOverlay();
            try
            {
                var context = await Task.Run(() =>
                {
                    // The manifest is passed as a ToolManifest, and the list only offers tool
                    // plugins, as filtered by GetToolPluginInfos.
                    return _pluginService.LoadToolPlugin(info.Manifest as ToolManifest);
                });
                _navigationController.NavigateToToolContainer(context);
            }
            catch (PluginLoadException x)
            {
                _messageBoxService.ShowError(x.Message, "Plugin Error");
            }
            finally
            {
                _navigationController.HideBusyOverlay();
            }
        }

        public void OpenUrl(Uri uri)
        {
            // Publishes on the UI thread, unlike the control panel's OpenUrl, which uses plain
            // Publish.
            _eventAggregator.PublishOnUIThread(new OpenUri { Uri = uri });
        }

        #endregion // Commands
    }
}
