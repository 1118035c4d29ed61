/*
 * Holds the connection setup screens as tabs and runs the actual connect for all of them. On first
 * activation it requires a product context. It then adds either the manual screen, preceded by the
 * automatic one when the product supports probing, or a single custom screen supplied by the
 * context, and activates the first. Both Connect overloads go through one method. That method runs
 * the product's connect on a worker thread and blocks re-entry with IsConnecting. On success it
 * stores the settings and closes; on failure it shows an error box.
 */
using NLog;
using JaldeVia.Core;
using RICBox.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels
{
    public class ConfigureConnectionViewModel : Conductor<IScreen>.Collection.OneActive, IRequireProductContext
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IMessageBoxService _messageBox;
        /// <summary>
        /// The factories give a new child screen each time the tabs are built.
        /// </summary>
        private readonly Func<ConfigureConnectionAutoViewModel> _autoViewModelFunc;
        private readonly Func<ConfigureConnectionManualViewModel> _manualViewModelFunc;

        private bool _isConnecting;

        public ProductPluginContext Context { get; set; } = null!;

        public ConfigureConnectionViewModel(IMessageBoxService messageBox, Func<ConfigureConnectionAutoViewModel> autoViewModel, Func<ConfigureConnectionManualViewModel> manualViewModel)
        {
            _messageBox = messageBox;
            _autoViewModelFunc = autoViewModel;
            _manualViewModelFunc = manualViewModel;
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();

            // Context is set from outside after construction, so a missing one can only be
            // detected here.
            if (Context == null)
            {
                throw new InvalidOperationException("This view model requires product context but it is null");
            }

            if (!Context.HostConfiguration.HasCustomConnectionSettings)
            {
                if (Context.Product.SupportsProbing)
                {
                    Items.Add(_autoViewModelFunc());
                }
                Items.Add(_manualViewModelFunc());
            }
            else
            {
                Items.Add(Context.GetCustomConnectionScreen());
            }
            ActiveItem = Items.FirstOrDefault();
        }

        public bool IsConnecting { get => _isConnecting; private set => SetAndNotify(ref _isConnecting, value); }

        public Task Connect(IConnectionSettings connectionSettings)
        {
            return DoConnect(connectionSettings, null);
        }

        public Task Connect(AttachedDevice attachedDevice)
        {
            return DoConnect(null, attachedDevice);
        }

        private async Task DoConnect(IConnectionSettings? connectionSettings = null, AttachedDevice? attachedDevice = null)
        {
            // A second request made while one is in progress is dropped, not queued.
            if (_isConnecting)
            {
                return;
            }
            try
            {
                IsConnecting = true;

                bool success = false;
                if (attachedDevice != null)
                {
                    // The blocking product connect runs off the UI thread, so the view stays
                    // responsive while IsConnecting is true.
                    success = await Task.Run(() =>
                    {
                        return Context.Product.Connect(attachedDevice);
                    });
                }
                else
                {
                    success = await Task.Run(() =>
                    {
                        return Context.Product.Connect(connectionSettings);
                    });
                }

                if (success)
                {
                    // On the attached-device path connectionSettings was never given, so this
                    // stores null.
                    Context.ConnectionSettings = connectionSettings;
                    // Stylet throws InvalidOperationException with the message matched below when
                    // a screen has no conductor parent. That case is swallowed so it is not shown
                    // as a connection error.
                    RequestClose();
                }
            }
            catch (InvalidOperationException x) when (x.Message.Contains("must have a conductor as a parent"))
            {
            }
            catch (Exception x)
            {
                // Any other failure, including one thrown by the product's connect, is logged and
                // reported. The finally block resets IsConnecting either way.
                _logger.Error(x);
                _messageBox.ShowError("Unable to connect.\nPlease check your settings and physical device connection and try again.", "Connection Error");
            }
            finally
            {
                IsConnecting = false;
            }
        }
    }
}
