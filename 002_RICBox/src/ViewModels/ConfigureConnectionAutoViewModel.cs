/*
 * The "Auto" tab of the connection screen, which probes for attached devices and connects to the
 * chosen one. Probing starts in the background on first activation and can be run again. Each
 * probe refills AttachedDevices, preselects the first device and updates the flags the view binds
 * to. Connecting is handed to the parent ConfigureConnectionViewModel, and the product context
 * also comes from the parent.
 */
using AsyncAwaitBestPractices;
using JaldeVia.Core;
using RICBox.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels
{
    public class ConfigureConnectionAutoViewModel
        : Screen,
          IHaveProductContext
    {
        private bool _showNoAttachedDevicesMessage;
        private bool _isProbing;
        private AttachedDevice _selectedAttachedDevice;

        public BindableCollection<AttachedDevice> AttachedDevices { get; } = [];

        public ConfigureConnectionAutoViewModel()
        {
            DisplayName = "Auto";
        }

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        protected override void OnInitialActivate()
        {
            base.OnInitialActivate();

            // Started without awaiting, so activation returns at once.
            Probe().SafeFireAndForget();
        }

        public async Task Probe()
        {
            try
            {
                IsProbing = true;
                // The list is cleared before the await, so it stays empty while probing runs.
                AttachedDevices.Clear();
                // Probing runs on a thread-pool thread. A null Product gives an empty list, which
                // leads to the no-devices message.
                var attachedDevices = await Task.Run(() => Context.Product?.Probe() ?? []);
                AttachedDevices.AddRange(attachedDevices);
                // Selects the first device, or null when none were found.
                SelectedDevice(AttachedDevices.FirstOrDefault());
                ShowNoAttachedDevicesMessage = !AttachedDevices.Any();
            }
            finally
            {
                // IsProbing is reset even if probing throws.
                IsProbing = false;
            }
        }

        public void SelectedDevice(AttachedDevice device)
        {
            SelectedAttachedDevice = device;
        }

        public async Task Connect()
        {
            if (SelectedAttachedDevice is null)
            {
                return;
            }

            // The parent must be a ConfigureConnectionViewModel, and it performs the actual
            // connection.
            await (Parent as ConfigureConnectionViewModel)
                .Connect(SelectedAttachedDevice);
        }

        public ProductPluginContext Context =>
            (Parent as IHaveProductContext).Context;

        public bool ShowNoAttachedDevicesMessage
        {
            get => _showNoAttachedDevicesMessage;
            private set => SetAndNotify(ref _showNoAttachedDevicesMessage, value);
        }

        public bool IsProbing
        {
            get => _isProbing;
            private set => SetAndNotify(ref _isProbing, value);
        }

        public AttachedDevice SelectedAttachedDevice
        {
            get => _selectedAttachedDevice;
            private set => SetAndNotify(ref _selectedAttachedDevice, value);
        }
    }
}
