/*
 * Hosts the plugin's custom status-bar screen, shows global status messages, and exposes connect,
 * disconnect, write-all and read-all commands for the product. Events are handled only while the
 * screen is active: subscription happens on activation and removal on deactivation. A GlobalStatus
 * event replaces the message, and an ephemeral one starts a DispatcherTimer that clears it after
 * EphemeralMessageDuration. ConnectionChanged only raises change notifications, because
 * IsConnected and ShowProgramAndRead read live state from Context. Each product command checks a
 * product capability and its own busy flag, then runs the call on the thread pool.
 */
using JaldeVia.Core.Events;
using RICBox.Core.Events;
using RICBox.UI.WPF.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace RICBox.ViewModels
{
    public class ProductContainerStatusBarViewModel : Conductor<IScreen>, IHaveProductContext,
        IHandleEvent<GlobalStatus>, IHandleEvent<ConnectionChanged>
    {
        /// <summary>
        /// Read each time the timer starts, so a change applies to the next ephemeral message.
        /// </summary>
        public TimeSpan EphemeralMessageDuration { get; internal set; } = TimeSpan.FromSeconds(3);

        public ProductContainerStatusBarViewModel(IEventAgg eventAggregator, INavigationController navigationController)
        {
            // A DispatcherTimer raises Tick on the dispatcher of the thread that created it, so
            // the message is cleared on the UI thread without marshalling.
            _statusTimer = new DispatcherTimer();
            _statusTimer.Tick += StatusTimer_Tick;

            _eventAggregator = eventAggregator;
            _navigationController = navigationController;
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();

            // Set once, on first activation, from the plugin context.
            ActiveItem = Context.GetCustomStatusBarScreen();
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            _eventAggregator.Subscribe(this);
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            _statusTimer.Stop();
            // Stopping the timer here means an ephemeral message still showing at deactivation is
            // not cleared; it stays until the next GlobalStatus.
            _eventAggregator.Unsubscribe(this);
        }

        private void StartStatusTimer()
        {
            // Restarting resets the countdown. With the 3-second default, ephemeral messages at 0
            // s and 2 s leave the second one visible until 5 s.
            StopStatusTimer();

            _statusTimer.Interval = EphemeralMessageDuration;
            _statusTimer.Start();
        }

        private void StopStatusTimer()
        {
            _statusTimer.Stop();
        }

        private void StatusTimer_Tick(object? sender, EventArgs e)
        {
            // The timer is stopped on its first tick, making each start a one-shot clear.
            StopStatusTimer();
            GlobalStatusMessage = string.Empty;
        }

        public void Handle(GlobalStatus e)
        {
            // Altering bound properties must be done on the UI thread
            Execute.OnUIThreadSync(() =>
            {
                // Stopping first keeps a pending clear from an earlier ephemeral message from
                // erasing a non-ephemeral one that arrives later.
                StopStatusTimer();
                GlobalStatusMessage = e.Message;

                if (e.IsEphemeral)
                {
                    StartStatusTimer();
                }
            });
        }

        public void Handle(ConnectionChanged e)
        {
            // Altering bound properties must be done on the UI thread
            Execute.OnUIThreadSync(() =>
            {
                NotifyOfPropertyChange(() => IsConnected);
                NotifyOfPropertyChange(() => ShowProgramAndRead);
            });
        }

        public async Task Connect()
        {
            if (Context.Product.IsConnected)
            {
                return;
            }

            // Prevent re-entrancy
            if (_isConnecting)
            {
                return;
            }

            try
            {
                // The flag is cleared in finally even if the product call throws, and the
                // exception then propagates to the caller.
                _isConnecting = true;
                await Task.Run(() =>
                {
                    return Context.Product.Connect(Context.ConnectionSettings);
                });
            }
            finally
            {
                _isConnecting = false;
            }
        }

        public async Task Disconnect()
        {
            if (!Context.Product.IsConnected)
            {
                return;
            }

            // Prevent re-entrancy
            if (_isDisconnecting)
            {
                return;
            }

            try
            {
                _isDisconnecting = true;
                await Task.Run(() =>
                {
                    Context.Product.Disconnect();
                });
            }
            finally
            {
                _isDisconnecting = false;
            }
        }

        public async Task WriteAll()
        {
            // The capability checks come before the busy flag, so an unsupported operation returns
            // without touching the flag.
            if (!Context.Product.CanWriteAll)
            {
                return;
            }

            // Prevent re-entrancy
            if (_isWriting)
            {
                return;
            }

            try
            {
                _isWriting = true;
                await Task.Run(() =>
                {
                    Context.Product.WriteAll();
                });
            }
            finally
            {
                _isWriting = false;
            }
        }

        public async Task ReadAll()
        {
            if (!Context.Product.CanReadAll)
            {
                return;
            }

            // Prevent re-entrancy
            if (_isReading)
            {
                return;
            }

            try
            {
                _isReading = true;
                await Task.Run(() =>
                {
                    Context.Product.ReadAll();
                });
            }
            finally
            {
                _isReading = false;
            }
        }


        public void OpenConnectionSettingsDialog()
        {
            _navigationController.OpenConfigureConnectionDialog(Context);
        }

        public void OpenConfigurationManagerDialog()
        { 
            _navigationController.OpenConfigurationManagerDialog(Context);
        }

        /// <summary>
        /// Returns the context of the product plug-in.
        /// </summary>
        public ProductPluginContext Context
        {
            get => ((IHaveProductContext)Parent).Context;
        }

        public string? GlobalStatusMessage
        {
            get => _globalStatusMessage;
            internal set => SetAndNotify(ref _globalStatusMessage, value);
        }

        public bool IsConnected
        {
            // Yields false when the context's product is null.
            get => Context?.Product?.IsConnected ?? false;
        }

        public bool ShowProgramAndRead
        {
            // A missing host configuration counts as showing the buttons. Example: no
            // configuration with a connected product gives true, while ShowProgramAndReadButtons
            // set to false gives false regardless of connection.
            get => (Context?.HostConfiguration?.ShowProgramAndReadButtons ?? true) && (Context?.Product?.IsConnected ?? false);
        }

        private readonly IEventAgg _eventAggregator;
        private readonly INavigationController _navigationController;
        private readonly DispatcherTimer _statusTimer;
        /// <summary>
        /// Each operation has its own flag, so only a repeat of the same operation is blocked. For
        /// example, ReadAll can start while WriteAll is still running.
        /// </summary>
        private bool _isConnecting, _isDisconnecting, _isWriting, _isReading;
        private string? _globalStatusMessage;
    }
}
