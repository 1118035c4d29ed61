/*
 * Holds what the host reads from one product plugin, fetched by the string keys in Constants
 * through Instance.Get and exposed as change-notifying properties and bindable collections.
 * Initialize must run first: it fetches the product view model, which throws if missing, then
 * hooks violation tracking and loads host configuration, wizard names, diagram XML and the power
 * estimate. Refresh reloads the overview, references and driver info. Each Update method logs
 * plugin errors and falls back to an empty, default or error value rather than throwing. The
 * filtered violation views are built, refreshed and dropped on the UI thread through the
 * dispatcher.
 */
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Plugins;
using RICBox.Core;
using RICBox.Core.ViewModels;
using Stylet;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;

namespace RICBox.UI.WPF.Core.Plugins
{
    public class ProductPluginContext : PluginContext<IProductPlugin>
    {
        /// <summary>
        /// Used for every touch of the collection views, so they are created, refreshed and cleared
        /// only on the UI thread.
        /// </summary>
        private readonly IDispatcher _dispatcher;
        private readonly static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filtered sources over Product.Violations; they stay null until the setup queued by
        /// HookViolations runs, and are nulled again by UnhookViolations.
        /// </summary>
        private CollectionViewSource? _errorViolations;
        private CollectionViewSource? _warningViolations;
        /// <summary>
        /// Marked null! because the constructor sets Config at once; _hostConfiguration is filled
        /// by Initialize and _driverInfo only when UpdateDriverInfo runs.
        /// </summary>
        private ProductPluginConfig _config = null!;
        private bool _configurationExists;
        private HostConfiguration _hostConfiguration = null!;
        private string? _currentSettingsFilename;
        private DriverInfo _driverInfo = null!;
        /// <summary>
        /// Can stay null: UpdateDiagramXml keeps the old value for a non-string answer and sets
        /// null on a failure.
        /// </summary>
        private string _diagramXml = null!;
        private IConnectionSettings? _connectionSettings;
        private IProductVM? _product;
        private int _errorViolationCount;
        private int _warningViolationCount;
        private string? _powerEstimateReport;

        public Dictionary<string, Uri> ProductReferences { get; } = [];
        public BindableCollection<string> WizardScreenNames { get; } = [];
        public BindableCollection<OverviewItemVM> OverviewItems { get; } = [];

        /// <summary>
        /// Keys passed to Instance.Get; each constant's value is its own name, so DriverInfo asks
        /// the plugin for the string "DriverInfo".
        /// </summary>
        public static class Constants
        {
            public const string ProductViewModel = nameof(ProductViewModel);
            public const string ProductOverview = nameof(ProductOverview);
            public const string ProductReference = nameof(ProductReference);
            public const string ProductPowerEstimateReport = nameof(ProductPowerEstimateReport);
            public const string HostConfiguration = nameof(HostConfiguration);
            public const string DriverInfo = nameof(DriverInfo);
            public const string WizardScreenNames = nameof(WizardScreenNames);
            public const string DiagramXml = nameof(DiagramXml);
            public const string CustomScreen = nameof(CustomScreen);
            public const string CustomStatusBarScreen = nameof(CustomStatusBarScreen);
            public const string CustomConnectionScreen = nameof(CustomConnectionScreen);
            public const string WizardScreen = nameof(WizardScreen);
            public const string ContainerButtons = nameof(ContainerButtons);
        }

        /// <summary>
        /// Config goes through its setter so change notification is raised; nothing is asked of the
        /// plugin until Initialize.
        /// </summary>
        public ProductPluginContext(ProductPluginConfig config, IProductPlugin instance, IDispatcher dispatcher)
            : base(instance)
        {
            _dispatcher = dispatcher;
            Config = config;
        }

        /// <summary>
        /// The base cleanup runs first; the views are then dropped later, when the dispatcher gets
        /// to the queued work.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            UnhookViolations();
        }

        /// <summary>
        /// Initialized the plugin context by obtaining all needed data
        /// </summary>
        public void Initialize()
        {
            // Product must be set first because HookViolations reads it; if the plugin gives no
            // product view model the exception leaves Initialize and the later steps never run.
            Product = GetProductViewModel();
            HookViolations();
            UpdateHostConfiguration();
            UpdateWizardScreenNames();
            UpdateDiagramXml();
            UpdateProductPowerEstimate();
        }

        /// <summary>
        /// Refreshes items that might have changed by obtaining all needed data
        /// </summary>
        public void Refresh()
        {
            UpdateProductOverview();
            UpdateProductReferences();
            UpdateDriverInfo();
        }

        /// <summary>
        /// Unlike the Update methods this one logs and rethrows, so a missing product stops
        /// initialization instead of leaving a default in place.
        /// </summary>
        internal IProductVM GetProductViewModel()
        {
            try
            {
                if (Instance.Get(Constants.ProductViewModel) is IProductVM product)
                {
                    return product;
                }

                // Thrown inside the try so the catch below logs it before rethrowing.
                throw new InvalidOperationException("Unable to get the product view model from the plugin.");
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                throw;
            }
        }

        private void HookViolations()
        {
            // Product has a public setter and may be null; then no handler, view or count is set
            // up.
            if (Product == null)
            {
                return;
            }

            if (Product.Violations != null)
            {
                Product.Violations.CollectionChanged += Violations_CollectionChanged;
            }

            // The views are created asynchronously, so ErrorViolations and WarningViolations read
            // null until this runs and the two notifications below are raised.
            _dispatcher.RunOnUiAsync(() =>
            {
                //NOTE: for blend to work, this must be instantiated within the UI context first
                _warningViolations = new CollectionViewSource
                {
                    Source = Product.Violations,
                };
                _warningViolations.Filter += WarningViolations_Filter;

                _errorViolations = new CollectionViewSource
                {
                    Source = Product.Violations,
                };
                _errorViolations.Filter += ErrorViolations_Filter;

                // Raised once the views exist, so bindings read them rather than null.
                RaisePropertyChanged(() => WarningViolations);
                RaisePropertyChanged(() => ErrorViolations);
            });

            // The handler only fires on later changes, so a Reset call counts the current
            // violations now; a null Violations fails the type check in the handler and both
            // counts become 0.
            Violations_CollectionChanged(Product.Violations, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void UnhookViolations()
        {
            if (Product == null)
            {
                return;
            }

            // With Product null nothing is detached and the views are left in place.
            if (Product?.Violations != null)
            {
                Product.Violations.CollectionChanged -= Violations_CollectionChanged;
            }

            // Cleared through the dispatcher, matching how they were created.
            _dispatcher.RunOnUiAsync(() =>
            {
                _warningViolations = null;

                _errorViolations = null;
            });
        }

        /// <summary>
        /// Both counts come from a full scan on every change, so any action gives the same totals
        /// as a Reset; two warnings and one error give WarningViolationCount 2 and
        /// ErrorViolationCount 1.
        /// </summary>
        private void Violations_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (sender is IEnumerable<IViolationVM> violations)
            {
                WarningViolationCount = violations.Count(x => x.IsWarning);
                ErrorViolationCount = violations.Count(x => !x.IsWarning);
            }
            else
            {
                WarningViolationCount = 0;
                ErrorViolationCount = 0;
            }

            // Refreshing reruns the filters; the null checks cover a change that arrives before
            // the views exist or after they are cleared.
            _dispatcher.RunOnUiAsync(() =>
            {
                WarningViolations?.Refresh();
                ErrorViolations?.Refresh();
            });
        }

        /// <summary>
        /// Items that are not IViolationVM keep whatever Accepted value the event already carries.
        /// </summary>
        private void ErrorViolations_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is IViolationVM item)
            {
                // Errors are exactly the non-warnings, so the two views split the collection the
                // same way the two counts do.
                e.Accepted = item.IsWarning == false;
            }
        }

        private void WarningViolations_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item is IViolationVM item)
            {
                e.Accepted = item.IsWarning;
            }
        }

        /// <summary>
        /// Gets the overview list which are items that show up in the information tab of the main window
        /// </summary>
        public void UpdateProductOverview()
        {
            try
            {
                // Only an IList of OverviewItemVM is read; any other answer, null included,
                // empties the list instead of keeping the old items.
                if (Instance.Get(Constants.ProductOverview) is IList<OverviewItemVM> items)
                {
                    OverviewItems.Clear();
                    OverviewItems.AddRange(items);
                }
                else
                {
                    OverviewItems.Clear();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                // On failure the list holds one "Error" category whose single entry carries the
                // exception message.
                OverviewItems.Clear();
                OverviewItems.Add(new OverviewItemVM()
                {
                    Category = "Error",
                    Items = [new OverviewItemPair() { Name = "Error", Value = ex.Message }]
                });
            }
        }

        /// <summary>
        /// Gets the product power estimate report if it exists
        /// </summary>
        public void UpdateProductPowerEstimate()
        {
            try
            {
                // A non-string answer shows "Not available"; only a thrown error shows "Error".
                if (Instance.Get(Constants.ProductPowerEstimateReport) is string report)
                {
                    PowerEstimateReport = report;
                }
                else
                {
                    PowerEstimateReport = "Not available";
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                PowerEstimateReport = "Error";
            }
        }

        /// <summary>
        /// Gets the product references that show up in the ... of the File button
        /// </summary>
        public void UpdateProductReferences()
        {
            try
            {
                // Only a string-to-string dictionary is read, each value parsed as a Uri.
                if (Instance.Get(Constants.ProductReference) is IDictionary<string, string> items)
                {
                    ProductReferences.Clear();
                    foreach (var item in items)
                    {
                        // new Uri throws on a relative or malformed address; the catch then clears
                        // the dictionary, so one bad entry discards all references added before
                        // it.
                        ProductReferences.Add(item.Key, new Uri(item.Value));
                    }
                }
                else
                {
                    ProductReferences.Clear();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                ProductReferences.Clear();
            }
        }

        /// <summary>
        /// Gets the host configuration data to set various variables in the UI
        /// </summary>
        public void UpdateHostConfiguration()
        {
            try
            {
                // Every path assigns a HostConfiguration, so after Initialize it is never null;
                // the lock-button checkbox reads its HideLockButtons from here.
                if (Instance.Get(Constants.HostConfiguration) is HostConfiguration hostConfiguration)
                {
                    HostConfiguration = hostConfiguration;
                }
                else
                {
                    HostConfiguration = new HostConfiguration();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                HostConfiguration = new HostConfiguration();
            }
        }

        /// <summary>
        /// Gets the driver info data
        /// </summary>
        public void UpdateDriverInfo()
        {
            try
            {
                // DriverInfo stays null until this runs, normally from Refresh; afterwards every
                // path leaves a value.
                if (Instance.Get(Constants.DriverInfo) is DriverInfo driverInfo)
                {
                    DriverInfo = driverInfo;
                }
                else
                {
                    DriverInfo = new DriverInfo();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
                DriverInfo = new DriverInfo();
            }
        }

        /// <summary>
        /// Gets the names of the wizard screens to show in the wizard menu
        /// </summary>
        public void UpdateWizardScreenNames()
        {
            try
            {
                // Unlike the other lists a missing answer counts as an error: it is thrown into
                // the catch below, logged, and leaves the names empty.
                if (Instance.Get(Constants.WizardScreenNames) is IEnumerable<string> names)
                {
                    WizardScreenNames.Clear();
                    WizardScreenNames.AddRange(names);
                }
                else
                {
                    throw new InvalidOperationException("Unable to get the wizard screen names from the plugin.");
                }
            }
            catch (Exception e)
            {
                _logger.Error(e);
                WizardScreenNames.Clear();
            }
        }

        /// <summary>
        /// Gets the main diagram xml which is the xml source code of the diagram shown on the Product Tab
        /// </summary>
        public void UpdateDiagramXml()
        {
            try
            {
                // A non-string answer keeps the previous value, null on the first run; only a
                // thrown error resets it to null.
                if (Instance.Get(Constants.DiagramXml) is string xml)
                {
                    DiagramXml = xml;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, $"RICBox host tried to get the main diagram xml but failed. Is the plugin returning the correct XML and is it embedded properly?");
                DiagramXml = null!;
            }
        }

        /// <summary>
        /// Gets the overridden custom screen provided by the plugin
        /// </summary>
        /// <returns></returns>
        public IScreen? GetCustomScreen()
        {
            // The Get methods keep no cache: each call asks the plugin again and gives null for a
            // non-screen answer or a failure.
            try
            {
                if (Instance.Get(Constants.CustomScreen) is IScreen screen)
                {
                    return screen;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred getting the custom screen from the plugin");
            }

            return null;
        }

        /// <summary>
        /// Gets the overridden custom status bar screen provided by the plugin
        /// </summary>
        public IScreen? GetCustomStatusBarScreen()
        {
            try
            {
                if (Instance.Get(Constants.CustomStatusBarScreen) is IScreen screen)
                {
                    return screen;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred getting the custom status bar screen from the plugin");
            }

            return null;
        }

        /// <summary>
        /// Gets the wizard screen provided by the plugin
        /// </summary>
        public IScreen? GetWizardScreen()
        {
            try
            {
                if (Instance.Get(Constants.WizardScreen) is IScreen screen)
                {
                    return screen;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred getting the get wizard screen from the plugin");
            }

            return null;
        }

        /// <summary>
        /// Gets the overridden custom connection screen provided by the plugin
        /// </summary>
        /// <returns></returns>
        public IScreen? GetCustomConnectionScreen()
        {
            try
            {
                if (Instance.Get(Constants.CustomConnectionScreen) is IScreen screen)
                {
                    return screen;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred getting the custom connection screen from the plugin");
            }

            return null;
        }

        /// <summary>
        /// Gets the container buttons provided by the plugin
        /// </summary>
        /// <returns></returns>
        public List<string> GetContainerButtons()
        {
            try
            {
                // The plugin's own list is returned as is; any other answer or a failure gives a
                // fresh copy of ProductContainer.DefaultButtons, so callers can change it without
                // touching the defaults.
                if (Instance.Get(Constants.ContainerButtons) is List<string> buttons)
                {
                    return buttons;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "An error occurred getting the container buttons from the plugin");
            }

            return [.. ProductContainer.DefaultButtons];
        }

        public ProductPluginConfig Config
        {
            get { return _config; }
            private set { Set(ref _config, value); }
        }

        public string? PowerEstimateReport
        {
            get { return _powerEstimateReport; }
            internal set { Set(ref _powerEstimateReport, value); }
        }
        
        /// <summary>
        /// Null until the UI-thread setup in HookViolations has run, and again after
        /// UnhookViolations.
        /// </summary>
        public ICollectionView? ErrorViolations => _errorViolations?.View;

        public ICollectionView? WarningViolations => _warningViolations?.View;

        public bool ConfigurationExists
        {
            get { return _configurationExists; }
            set { Set(ref _configurationExists, value); }
        }

        public HostConfiguration HostConfiguration
        {
            get { return _hostConfiguration; }
            internal set { Set(ref _hostConfiguration, value); }
        }

        public string? CurrentSettingsFilename
        {
            get { return _currentSettingsFilename; }
            set { Set(ref _currentSettingsFilename, value); }
        }

        public DriverInfo DriverInfo
        {
            get { return _driverInfo; }
            private set { Set(ref _driverInfo, value); }
        }

        public string DiagramXml
        {
            get { return _diagramXml; }
            internal set { Set(ref _diagramXml, value); }
        }

        public IConnectionSettings? ConnectionSettings
        {
            get { return _connectionSettings; }
            set { Set(ref _connectionSettings, value); }
        }

        /// <summary>
        /// HookViolations attaches to the product present when Initialize runs; setting Product
        /// later does not rehook the counts or views.
        /// </summary>
        public IProductVM? Product
        {
            get { return _product; }
            set { Set(ref _product, value); }
        }

        /// <summary>
        /// The two counts always sum to the number of violations, since each item is sorted by
        /// IsWarning alone.
        /// </summary>
        public int ErrorViolationCount
        {
            get { return _errorViolationCount; }
            private set { Set(ref _errorViolationCount, value); }
        }

        public int WarningViolationCount
        {
            get { return _warningViolationCount; }
            private set { Set(ref _warningViolationCount, value); }
        }
    }
}
