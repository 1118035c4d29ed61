/*
 * Hosts a loaded product plugin as a set of tab screens with a side bar and status bar, and
 * handles the File, Tools and Help menu commands for it. The six tab view models are injected and
 * added in a fixed order. On first activation each tab is activated once, then the tab for the
 * host configuration's default screen is shown. While active, the container listens on the event
 * aggregator for tab changes, config changes and wizard preparation, and it keeps the title bar
 * set. Leaving through close, New, Open or Home first passes a shared unsaved-changes prompt, and
 * a flag remembers the answer until it is reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.UI.Core.Events;
using JaldeVia.UI.WPF.Common.Command;
using RICBox.Core;
using RICBox.Events;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Services;
using RICBox.Views;
using Stylet;

namespace RICBox.ViewModels
{
    public class ProductContainerViewModel :
        Conductor<IScreen>.Collection.OneActive,
        IRequireProductContext,
        IHaveProductContext,
        IHandleEvent<ChangeProductContainerTab>,
        IHandleEvent<Core.Events.ConfigChanged>,
        IHandleEvent<PrepareWizard>
    {
        private readonly IEventAgg _eventAggregator;
        private readonly IPluginService _pluginService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IIODialogService _ioDialogService;
        private readonly INavigationController _navigationController;
        /// <summary>
        /// Set on the first view load so the custom menu items are inserted only once, even if the
        /// view loads again.
        /// </summary>
        private bool _hasLoadedViewOnce;
        /// <summary>
        /// True once the user answered Yes or No to the save prompt, after which later dirty checks
        /// pass without asking. ResetHasAskedToSaveDirtyConfig clears it, and so does opening a
        /// settings file in place.
        /// </summary>
        private bool _hasAskedToSaveDirtyConfig;
        /// <summary>
        /// Set by a PrepareWizard event so that closing for the wizard skips the save prompt;
        /// cleared on deactivation.
        /// </summary>
        private bool _isNavigatingToWizard;
        private bool _showCreateAddendumMenuItem;
        private bool _showExportWriteAllMenuItem;

        public ProductContainerSideBarViewModel SideBarViewModel { get; }

        public ProductContainerStatusBarViewModel StatusBarViewModel { get; }

        public ProductPluginContext Context { get; set; }

        public bool ShowCreateAddendumMenuItem
        {
            get => _showCreateAddendumMenuItem;
            private set => SetAndNotify(ref _showCreateAddendumMenuItem, value);
        }

        public bool ShowExportWriteAllMenuItem
        {
            get => _showExportWriteAllMenuItem;
            private set => SetAndNotify(ref _showExportWriteAllMenuItem, value);
        }

        internal void ResetHasAskedToSaveDirtyConfig()
        {
            _hasAskedToSaveDirtyConfig = false;
        }

        public ProductContainerViewModel(
            IEventAgg eventAggregator,
            IPluginService pluginService,
            IMessageBoxService messageBoxService,
            IIODialogService ioDialogService,
            INavigationController navigationController,
            ProductContainerSideBarViewModel sidebarViewModel,
            ProductContainerStatusBarViewModel statusbarViewModel,
            ControlPanelViewModel controlPanelViewModel,
            PowerEstimateViewModel powerEstimateViewModel,
            ConfigurationViewModel configurationViewModel,
            RegisterTableViewModel registerTableViewModel,
            CustomScreenViewModel customScreenViewModel,
            BlockDiagramViewModel blockDiagramViewModel
            )
        {
            _eventAggregator = eventAggregator;
            _pluginService = pluginService;
            _messageBoxService = messageBoxService;
            _ioDialogService = ioDialogService;
            _navigationController = navigationController;

            SideBarViewModel = sidebarViewModel;
            StatusBarViewModel = statusbarViewModel;

            // This order is the order of Items. Handle picks tabs by type, not by position, so
            // reordering does not change which tab a name selects.
            Items.AddRange(new IScreen[]
            {
                controlPanelViewModel,
                powerEstimateViewModel,
                configurationViewModel,
                registerTableViewModel,
                customScreenViewModel,
                blockDiagramViewModel
            });
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();

            // ConductWith ties the side bar and status bar lifecycle to this container.
            // SetParentAndSetActive then parents and activates them, even though they are not in
            // Items.
            SideBarViewModel.ConductWith(this);
            StatusBarViewModel.ConductWith(this);

            this.SetParentAndSetActive(
                new IScreen[] { SideBarViewModel, StatusBarViewModel },
                true);

            // Set all tabs parent
            foreach (var item in Items)
            {
                // Each assignment activates that item and deactivates the previous one. After the
                // loop the last item, the block diagram, is active until Handle switches to the
                // default tab.
                ActiveItem = item;                
            }

            // Unknown screens fall back to the control panel. The wizard maps to WizardTabName,
            // and Handle has no branch for that name.
            var defaultScreen = Context.HostConfiguration.DefaultScreen;
            var tabName = defaultScreen switch
            {
                ProductPluginScreen.ControlPanel => ProductContainerSideBarViewModel.ControlPanelTabName,
                ProductPluginScreen.PowerEstimate => ProductContainerSideBarViewModel.PowerEstimateTabName,
                ProductPluginScreen.ConfigurationView => ProductContainerSideBarViewModel.ConfigurationTabName,
                ProductPluginScreen.RegisterView => ProductContainerSideBarViewModel.RegistersTabName,
                ProductPluginScreen.BlockDiagram => ProductContainerSideBarViewModel.BlockDiagramTabName,
                ProductPluginScreen.Wizard => ProductContainerSideBarViewModel.WizardTabName,
                ProductPluginScreen.Custom => ProductContainerSideBarViewModel.CustomTabName,
                _ => ProductContainerSideBarViewModel.ControlPanelTabName
            };

            Handle(new ChangeProductContainerTab() { TabName = tabName });
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // Context must be assigned before activation; the handlers and menu commands below all
            // dereference it.
            if (Context == null)
            {
                throw new InvalidOperationException("This view model requires product context but it is null");
            }

            // Paired with Unsubscribe in OnDeactivate, so events are handled only while this
            // container is active.
            _eventAggregator.Subscribe(this);

            // Create Addendum needs both internal mode and product support, while Export Write All
            // depends only on the product.
            ShowCreateAddendumMenuItem = Mode.IsInternal && Context.Product.CanCreateAddendum;
            ShowExportWriteAllMenuItem = Context.Product.CanExportWriteAll;

            ProductHelpers.SetRICBoxTitleBar(Context, _eventAggregator);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            ProductHelpers.ClearRICBoxTitleBar(_eventAggregator);

            _eventAggregator.Unsubscribe(this);
            // Cleared so that a later close, after returning here, asks about unsaved changes
            // again.
            _isNavigatingToWizard = false;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            // The items are inserted into the live WPF menu, so running this on every load would
            // add duplicates.
            if (!_hasLoadedViewOnce)
            {
                AttachCustomMenuItems();
                _hasLoadedViewOnce = true;
            }
        }

        public override async Task<bool> CanCloseAsync()
        {
            // The prompt runs before base.CanCloseAsync is awaited. When navigating to the wizard,
            // the || skips the prompt entirely.
            var canClose = _isNavigatingToWizard ||
                AskToSaveIfProductIsDirty();
            return await base.CanCloseAsync() && canClose;
        }

        /// <summary>
        /// Returns whether the caller may proceed. If the product is dirty and the user has not yet
        /// been asked, a dialog appears. Yes saves and returns true, No returns true, and both set
        /// the asked flag. Cancel returns false and leaves the flag clear, so the next attempt asks
        /// again. A clean product, or a dirty one already asked about, returns true without a
        /// dialog. IsDirty is compared to true, so null counts as clean.
        /// </summary>
        private bool AskToSaveIfProductIsDirty()
        {
            if (Context.Product.IsDirty == true &&
                !_hasAskedToSaveDirtyConfig)
            {
                var result = ProductHelpers.AskToSaveIfProductIsDirty(_messageBoxService);

                if (result != MessageBoxResult.Cancel)
                {
                    _hasAskedToSaveDirtyConfig = true;
                }

                if (result == MessageBoxResult.Yes)
                {
                    ProductHelpers.SaveSettings(
                        Context,
                        _ioDialogService,
                        _eventAggregator);
                }

                return result != MessageBoxResult.Cancel;
            }

            return !(Context.Product.IsDirty == true) || _hasAskedToSaveDirtyConfig;
        }

        /// <summary>
        /// Reads an optional List&lt;RICBoxMenuItem&gt; under the RICBoxMenuItems key of the host
        /// configuration extras. It inserts those items right after the first top-level RICBox menu
        /// item whose header ends in File. Nothing is added if the key, the list type, the view
        /// type or that File item is missing.
        /// </summary>
        private void AttachCustomMenuItems()
        {
            // Builds a MenuItem whose command executes the RICBoxMenuItem passed as its
            // CommandParameter and inserts it at index. It then recurses so that child items keep
            // their order beneath it.
            void AddMenuItem(
                ItemCollection items,
                int index,
                RICBoxMenuItem item)
            {
                var relay = new RelayCommand(o =>
                {
                    ((RICBoxMenuItem)o).Execute();
                });

                var menuItem = new MenuItem
                {
                    Header = item.Header,
                    Icon = item.Icon,
                    Command = relay,
                    CommandParameter = item
                };

                items.Insert(index, menuItem);

                for (var i = 0; i < item.Items.Count; i++)
                {
                    AddMenuItem(menuItem.Items, i, item.Items[i]);
                }
            }

            if (Context == null)
            {
                return;
            }

            if (Context.HostConfiguration.Extra.TryGetValue("RICBoxMenuItems", out var extra))
            {
                if (extra is List<RICBoxMenuItem> items)
                {
                    if (View is ProductContainerView productContainerView)
                    {
                        int insertIndex = -1;
                        for (var i = 0; i < productContainerView.RICBoxMenu.Items.Count; i++)
                        {
                            if (productContainerView.RICBoxMenu.Items[i] is MenuItem menuItem &&
                                menuItem.Header?.ToString()?.EndsWith("File") == true)
                            {
                                insertIndex = i;
                                break;
                            }
                        }

                        if (insertIndex > -1)
                        {
                            foreach (var item in items)
                            {
                                // The pre-increment places each item one past the previous one.
                                // With File at index 0 and two items, they go to 1 and 2, in list
                                // order.
                                AddMenuItem(productContainerView.RICBoxMenu.Items, ++insertIndex, item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a tab name to the first item of the matching view model type; any other name gives
        /// null. Activation happens only when the tab differs from the current one, so the active
        /// tab is not activated again.
        /// </summary>
        public void Handle(ChangeProductContainerTab e)
        {
            var tab = e.TabName == ProductContainerSideBarViewModel.ControlPanelTabName
                ? Items.FirstOrDefault(x => x is ControlPanelViewModel)
                : e.TabName == ProductContainerSideBarViewModel.PowerEstimateTabName
                    ? Items.FirstOrDefault(x => x is PowerEstimateViewModel)
                    : e.TabName == ProductContainerSideBarViewModel.ConfigurationTabName
                        ? Items.FirstOrDefault(x => x is ConfigurationViewModel)
                        : e.TabName == ProductContainerSideBarViewModel.RegistersTabName
                            ? Items.FirstOrDefault(x => x is RegisterTableViewModel)
                            : e.TabName == ProductContainerSideBarViewModel.CustomTabName
                                ? Items.FirstOrDefault(x => x is CustomScreenViewModel)
                                : e.TabName == ProductContainerSideBarViewModel.BlockDiagramTabName
                                    ? Items.FirstOrDefault(x => x is BlockDiagramViewModel)
                                    : null;

            if (tab is not null &&
                tab != ActiveItem)
            {
                ActivateItem(tab);
            }
        }

        public void Handle(Core.Events.ConfigChanged e)
        {
            Context.Refresh();
        }

        public void Handle(PrepareWizard e)
        {
            // Lets CanCloseAsync skip the save prompt while the container is being left for the
            // wizard.
            _isNavigatingToWizard = true;
        }

        public void FileMenuNew()
        {
            if (!AskToSaveIfProductIsDirty())
            {
                return;
            }

            // Runs only after the save prompt allows it: it navigates away first, then unloads the
            // plugin for this context.
            _navigationController.NavigateToProductSelection();
            _pluginService.UnloadPlugin(Context);
        }

        public void FileMenuOpen()
        {
            if (!AskToSaveIfProductIsDirty())
            {
                return;
            }

            var filename = _ioDialogService.ShowOpenDialog(
                title: "Open Settings File",
                filter: "Settings Files (*.rbs) | *.rbs");

            // An empty or whitespace name means the dialog was cancelled, and nothing changes.
            if (!string.IsNullOrWhiteSpace(filename))
            {
                // A file for this product loads into the current context in place. The title bar
                // and the context are refreshed, and the file is published as a recent file.
                if (_pluginService.CanSettingsFileBeLoadedInThisContext(filename, Context))
                {
                    Context.Product.LoadSettings(filename);
                    Context.CurrentSettingsFilename = filename;
                    // The container stays open, so changes to the loaded file are asked about again.
                    _hasAskedToSaveDirtyConfig = false;

                    ProductHelpers.SetRICBoxTitleBar(Context, _eventAggregator);
                    Context.Refresh();

                    _eventAggregator.Publish(new AddRecentFile() { Filename = filename });
                }
                else
                {
                    // The settings file requires a different product so we navigate to open project
                    try
                    {
                        // The finally block hides the busy overlay even if navigation or unloading
                        // throws.
                        _navigationController.ShowBusyOverlay();
                        _navigationController.NavigateToOpenProject(filename);
                        _pluginService.UnloadPlugin(Context);
                    }
                    finally
                    {
                        _navigationController.HideBusyOverlay();
                    }
                }
            }
        }

        public void FileMenuHome()
        {
            if (!AskToSaveIfProductIsDirty())
            {
                return;
            }
            _navigationController.NavigateToHome();
            _pluginService.UnloadPlugin(Context);
        }

        public void FileMenuSave()
        {
            ProductHelpers.SaveSettings(
                Context,
                _ioDialogService,
                _eventAggregator);
        }

        /// <summary>
        /// Same as Save, but always shows the save dialog, even when a current filename exists.
        /// </summary>
        public void FileMenuSaveAs()
        {
            ProductHelpers.SaveSettings(
                Context,
                _ioDialogService,
                _eventAggregator,
                promptForFilename: true);
        }

        public void ToolsMenuCli()
        {
            _navigationController.OpenCliWindow(Context);
        }

        public void ToolsMenuStatusMonitor()
        {
            _navigationController.OpenStatusMonitorWindow(Context);
        }

        public void ToolsMenuExportWriteAll()
        {
            _navigationController.OpenExportWriteAllDialog(Context);
        }

        public void HelpMenuLog()
        {
            _navigationController.OpenLogWindow();
        }

        public void HelpMenuAbout()
        {
            _navigationController.OpenAboutDialog();
        }

        public async Task FileMenuCreateAddendum()
        {
            await CreateAddendum();
        }

        public async Task CreateAddendum()
        {
            var filename = _ioDialogService.ShowSaveDialog(
                title: "Save Addendum File",
                filter: "PDF Documents|*.pdf");

            if (string.IsNullOrWhiteSpace(filename))
            {
                return;
            }

            // Runs addendum creation on a thread-pool thread so the UI thread is not blocked;
            // exceptions surface through the awaited task.
            await Task.Run(() => Context.Product.CreateAddendum(filename));
        }
    }
}
