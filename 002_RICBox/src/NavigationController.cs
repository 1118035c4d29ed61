/*
 * Central navigation service for the application. Page-style screens are built from the injected
 * factories, given their plugin context and handed to Delegate for display. Secondary windows and
 * dialogs go through singleton window managers, whose shared view model is configured just before
 * each show. Delegate may be unset; navigation and overlay calls then show nothing, but the
 * factories still run and context side effects still happen. Wizard navigation can also publish a
 * GoToScreen event, and the download dialog temporarily wires a Progress<long> to its view model.
 */
using System;
using JaldeVia.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Wizard.Events;
using JaldeVia.UI.WPF.Common;
using RICBox.ViewModels;
using RICBox.ViewModels.Updater;

namespace RICBox
{
    public class NavigationController : INavigationController
    {
        /// <summary>
        /// Used only to publish GoToScreen after wizard navigation.
        /// </summary>
        private readonly IEventAgg _eventAggregator;
        /// <summary>
        /// The factories are invoked on every navigation, so each call gets whatever instance the
        /// factory returns rather than a cached field.
        /// </summary>
        private readonly Func<HomeViewModel> _homeFunc;
        private readonly Func<ProductSelectionViewModel> _productSelectionFunc;
        private readonly Func<ProductContainerViewModel> _productContainerFunc;
        private readonly Func<ToolContainerViewModel> _toolContainerFunc;
        private readonly Func<WizardViewModel> _wizardFunc;
        private readonly Func<OpenProjectViewModel> _openProjectFunc;
        /// <summary>
        /// Each manager exposes one ViewModel per window type, so a Context or query set before
        /// showing replaces whatever an earlier opening left there.
        /// </summary>
        private readonly ISingletonWindowManager<AboutViewModel> _aboutWindowManager;
        private readonly ISingletonWindowManager<LogViewModel> _logWindowManager;
        private readonly ISingletonWindowManager<CliViewModel> _cliWindowManager;
        private readonly ISingletonWindowManager<StatusMonitorViewModel> _statusMonitorWindowManager;
        private readonly ISingletonWindowManager<ConfigureConnectionViewModel> _configureConnectionWindowManager;
        private readonly ISingletonWindowManager<ImportProductKeyViewModel> _importProductKeyWindowManager;
        private readonly ISingletonWindowManager<ConfigurationManagerViewModel> _configManagerWindowManager;
        private readonly ISingletonWindowManager<UpdaterContainerViewModel> _updaterContainerWindowManager;
        private readonly ISingletonWindowManager<UpdaterSettingsViewModel> _updaterSettingsWindowManager;
        private readonly ISingletonWindowManager<DownloadProgressViewModel> _downloadProgressWindowManager;
        private readonly ISingletonWindowManager<ExportWriteAllViewModel> _exportWriteAllWindowManager;
        /// <summary>
        /// The host sets this after construction. Every use is null-conditional, so a missing
        /// delegate silently drops navigation and overlay requests.
        /// </summary>
        public INavigationControllerDelegate Delegate { get; set; }

        /// <summary>
        /// All eighteen dependencies are required. They are checked in parameter order, and the
        /// first null one raises ArgumentNullException naming that parameter.
        /// </summary>
        public NavigationController(IEventAgg eventAggregator,
                                    Func<HomeViewModel> homeFunc,
                                    Func<ProductSelectionViewModel> productSelectionFunc,
                                    Func<ProductContainerViewModel> productContainerFunc,
                                    Func<ToolContainerViewModel> toolContainerFunc,
                                    Func<WizardViewModel> wizardFunc,
                                    Func<OpenProjectViewModel> openProjectFunc,
                                    ISingletonWindowManager<AboutViewModel> aboutWindowManager,
                                    ISingletonWindowManager<LogViewModel> logWindowManager,
                                    ISingletonWindowManager<CliViewModel> cliWindowManager,
                                    ISingletonWindowManager<StatusMonitorViewModel> statusMonitorWindowManager,
                                    ISingletonWindowManager<ConfigureConnectionViewModel> configureConnectionWindowManager,
                                    ISingletonWindowManager<ImportProductKeyViewModel> importProductKeyWindowManager,
                                    ISingletonWindowManager<ConfigurationManagerViewModel> configManagerWindowManager,
                                    ISingletonWindowManager<UpdaterContainerViewModel> updaterContainerWindowManager,
                                    ISingletonWindowManager<UpdaterSettingsViewModel> updaterSettingsWindowManager,
                                    ISingletonWindowManager<DownloadProgressViewModel> downloadProgressWindowManager,
                                    ISingletonWindowManager<ExportWriteAllViewModel> exportWriteAllWindowManager)
        {
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
            _homeFunc = homeFunc ?? throw new ArgumentNullException(nameof(homeFunc));
            _productSelectionFunc = productSelectionFunc ?? throw new ArgumentNullException(nameof(productSelectionFunc));
            _productContainerFunc = productContainerFunc ?? throw new ArgumentNullException(nameof(productContainerFunc));
            _toolContainerFunc = toolContainerFunc ?? throw new ArgumentNullException(nameof(toolContainerFunc));
            _wizardFunc = wizardFunc ?? throw new ArgumentNullException(nameof(wizardFunc));
            _openProjectFunc = openProjectFunc ?? throw new ArgumentNullException(nameof(openProjectFunc));
            _aboutWindowManager = aboutWindowManager ?? throw new ArgumentNullException(nameof(aboutWindowManager));
            _logWindowManager = logWindowManager ?? throw new ArgumentNullException(nameof(logWindowManager));
            _cliWindowManager = cliWindowManager ?? throw new ArgumentNullException(nameof(cliWindowManager));
            _statusMonitorWindowManager = statusMonitorWindowManager ?? 
                                          throw new ArgumentNullException(nameof(statusMonitorWindowManager));
            _configureConnectionWindowManager = configureConnectionWindowManager ??
                                                throw new ArgumentNullException(nameof(configureConnectionWindowManager));
            _importProductKeyWindowManager = importProductKeyWindowManager ??
                                              throw new ArgumentNullException(nameof(importProductKeyWindowManager));
            _configManagerWindowManager = configManagerWindowManager ??
                                           throw new ArgumentNullException(nameof(configManagerWindowManager));
            _updaterContainerWindowManager = updaterContainerWindowManager ??
                                              throw new ArgumentNullException(nameof(updaterContainerWindowManager));
            _updaterSettingsWindowManager = updaterSettingsWindowManager ??
                                             throw new ArgumentNullException(nameof(updaterSettingsWindowManager));
            _downloadProgressWindowManager = downloadProgressWindowManager ??
                                              throw new ArgumentNullException(nameof(downloadProgressWindowManager));
            _exportWriteAllWindowManager = exportWriteAllWindowManager ??
                                            throw new ArgumentNullException(nameof(exportWriteAllWindowManager));
        }

        public void ShowBusyOverlay()
        {
            this.Delegate?.ShowBusyOverlay();
        }

        public void HideBusyOverlay()
        {
            this.Delegate?.HideBusyOverlay();
        }

        public void NavigateToHome()
        {
            this.Delegate?.NavigateTo(_homeFunc());
        }
        
        public void NavigateToProductSelection()
        {
            this.Delegate?.NavigateTo(_productSelectionFunc());
        }

        /// <summary>
        /// filename defaults to null and is copied onto the new view model before it is handed to
        /// the delegate, so it is in place when the screen is shown.
        /// </summary>
        public void NavigateToOpenProject(string filename = null)
        {
            var vm = _openProjectFunc();
            vm.SelectedFilename = filename;
            this.Delegate?.NavigateTo(vm);
        }
        
        /// <summary>
        /// ctx must not be null, because ConfigurationExists is written on it. The flag is set to
        /// true even when no delegate is attached.
        /// </summary>
        public void NavigateToProductContainer(ProductPluginContext ctx)
        {
            var vm = _productContainerFunc();
            vm.Context = ctx;
            
            ctx.ConfigurationExists = true;

            this.Delegate?.NavigateTo(vm);
        }

        /// <summary>
        /// Both NavigateToWizard overloads share this, so the wizard view model is always created
        /// and given its context the same way.
        /// </summary>
        private void NavigateToWizardImpl(ProductPluginContext ctx)
        {
            var vm = _wizardFunc();
            vm.Context = ctx;

            this.Delegate?.NavigateTo(vm);
        }

        public void NavigateToWizard(ProductPluginContext ctx)
        {
            NavigateToWizardImpl(ctx);
        }

        /// <summary>
        /// GoToScreen is published only after the wizard view model has been created and passed to
        /// the delegate, so the event follows the navigation. With no delegate, the event is still
        /// published.
        /// </summary>
        public void NavigateToWizard(ProductPluginContext ctx, string screenName)
        {
            NavigateToWizardImpl(ctx);

            _eventAggregator.PublishOnUIThread(new GoToScreen {Name = screenName});
        }
        
        /// <summary>
        /// Same create, set Context and navigate pattern as product pages, but it takes a
        /// ToolPluginContext and sets no flag on it.
        /// </summary>
        public void NavigateToToolContainer(ToolPluginContext ctx)
        {
            var vm = _toolContainerFunc();
            vm.Context = ctx;

            this.Delegate?.NavigateTo(vm);
        }

        public void OpenAboutDialog()
        {
            _aboutWindowManager.ShowDialog();
        }

        public void OpenLogWindow()
        {
            _logWindowManager.ShowWindow();
        }

        /// <summary>
        /// The CLI, status monitor, connection, configuration manager and export openers all assign
        /// ctx to the singleton view model before showing, so the window opens against the new
        /// context.
        /// </summary>
        public void OpenCliWindow(ProductPluginContext ctx)
        {
            _cliWindowManager.ViewModel.Context = ctx;
            _cliWindowManager.ShowWindow();
        }

        public void OpenStatusMonitorWindow(ProductPluginContext ctx)
        {
            _statusMonitorWindowManager.ViewModel.Context = ctx;
            _statusMonitorWindowManager.ShowWindow();
        }

        public void OpenConfigureConnectionDialog(ProductPluginContext ctx)
        {
            _configureConnectionWindowManager.ViewModel.Context = ctx;
            _configureConnectionWindowManager.ShowDialog();
        }

        public void OpenImportProductKeyDialog()
        {
            _importProductKeyWindowManager.ShowDialog();
        }

        public void OpenConfigurationManagerDialog(ProductPluginContext ctx)
        {
            _configManagerWindowManager.ViewModel.Context = ctx;
            _configManagerWindowManager.ShowDialog();
        }

        public void OpenExportWriteAllDialog(ProductPluginContext ctx)
        {
            _exportWriteAllWindowManager.ViewModel.Context = ctx;
            _exportWriteAllWindowManager.ShowDialog();
        }

        /// <summary>
        /// A null searchQuery is still assigned, which clears any query left on the shared view
        /// model by an earlier call.
        /// </summary>
        public void OpenUpdaterDialog(string searchQuery = null)
        {
            _updaterContainerWindowManager.ViewModel.SearchQueryOnActivation = searchQuery;
            _updaterContainerWindowManager.ShowDialog();
        }

        public void OpenUpdaterSettingsDialog()
        {
            _updaterSettingsWindowManager.ShowDialog();
        }

        /// <summary>
        /// The handler forwards each reported value to the dialog's view model. It is attached
        /// before ShowDialog and detached in finally once ShowDialog returns or throws, so later
        /// reports are dropped. Removal works because delegates built from the same local function
        /// compare equal. Progress&lt;long&gt; raises ProgressChanged on the synchronization
        /// context captured at its construction. The defaults are "Downloading...", denominator 1
        /// and no cancel callback.
        /// </summary>
        public void OpenDownloadProgressDialog(Progress<long> progress, string message = null, long denominator = 1,
                                               Action onCancel = null)
        {
            void Handler(object sender, long value) => _downloadProgressWindowManager.ViewModel.Progress = value;
            try
            {
                progress.ProgressChanged += Handler;
                _downloadProgressWindowManager.ViewModel.CancelCallback = onCancel;
                _downloadProgressWindowManager.ViewModel.Message = message ?? "Downloading...";
                _downloadProgressWindowManager.ViewModel.Denominator = denominator;
                _downloadProgressWindowManager.ShowDialog();
            }
            finally
            {
                progress.ProgressChanged -= Handler;
            }
        }
    }
}
