/*
 * Lets the user pick an adapter and a protocol by hand and builds the connection settings from
 * them. Choosing an adapter refills the protocol list from the static per-adapter table, selects
 * the first protocol, sets whether the protocol choice is shown and creates fresh adapter
 * settings. Choosing a protocol then creates fresh protocol settings. Connect puts the current
 * selections and both settings objects into a new connection settings object and hands it to the
 * parent connection view model, so this screen has to sit inside one.
 */
using RICBox.Core;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels
{
    public class ConfigureConnectionManualViewModel : Screen, IHaveProductContext
    {
        public BindableCollection<Protocol> Protocols { get; } = [];

        private string? _selectedAdapter = null;
        private Protocol? _selectedProtocol = null;
        private bool _showProtocolSelection;
        private IAdapterSettings? _adapterSettings;
        private IProtocolSettings? _protocolSettings;
        /// <summary>
        /// Adapters in this list still get their protocol list filled, but ShowProtocolSelection
        /// becomes false so the view can hide the choice.
        /// </summary>
        internal static string[] HideProtocolSelectionForTheseAdapters = ["RSense", "SSC"];

        public ConfigureConnectionManualViewModel()
        {
            DisplayName = "Manual";
            // Going through the property runs its setter, which already fills Protocols and
            // selects the first one. The next line then assigns the same value again, and the
            // change check ignores it.
            SelectedAdapter = Adapters.FirstOrDefault();
            SelectedProtocol = Protocols.FirstOrDefault();
        }

        private void SetAvailableProtocols()
        {
            // An adapter missing from the table leaves the previous protocol list and selection as
            // they were.
            if (ProtocolsPerAdapter.TryGetValue(SelectedAdapter!, out var availableProtocols))
            {
                Protocols.Clear();
                Protocols.AddRange(availableProtocols.Keys);
                SelectedProtocol = Protocols.FirstOrDefault();
                NotifyOfPropertyChange(() => SelectedProtocol);
            }
        }

        public async Task Connect()
        {
            // If ConnectionSettings.New returns null, no connect attempt is made.
            var settings = ConnectionSettings.New(SelectedAdapter!, SelectedProtocol.Value);
            if (settings != null)
            {
                settings.AdapterSettings = AdapterSettings;
                settings.ProtocolSettings = ProtocolSettings;
                await Parent.As<ConfigureConnectionViewModel>()!.Connect(settings);
            }
        }

        public ProductPluginContext Context => Parent.As<IHaveProductContext>()!.Context;

        public static IReadOnlyList<string> Adapters => ConnectionSettings.AdapterNames;
        public static IReadOnlyDictionary<string, IReadOnlyDictionary<Protocol, string>> ProtocolsPerAdapter => ConnectionSettings.ProtocolsPerAdapter;

        public string? SelectedAdapter
        {
            get => _selectedAdapter;
            set
            {
                if (SetAndNotify(ref _selectedAdapter, value))
                {
                    SetAvailableProtocols();
                    // Reads the field that was just set, so visibility follows the new adapter.
                    ShowProtocolSelection = !HideProtocolSelectionForTheseAdapters.Contains(_selectedAdapter);
                    AdapterSettings = RICBox.Core.AdapterSettings.New(_selectedAdapter);
                }
            }
        }

        public Protocol? SelectedProtocol
        {
            get => _selectedProtocol;
            set
            {
                if (SetAndNotify(ref _selectedProtocol, value))
                {
                    ProtocolSettings = RICBox.Core.ProtocolSettings.New(_selectedProtocol.Value);
                }
            }
        }

        public IAdapterSettings? AdapterSettings
        {
            get => _adapterSettings;
            set => SetAndNotify(ref _adapterSettings, value);
        }

        public IProtocolSettings? ProtocolSettings
        {
            get => _protocolSettings;
            set => SetAndNotify(ref _protocolSettings, value);
        }

        public bool ShowProtocolSelection
        {
            get => _showProtocolSelection;
            private set => SetAndNotify(ref _showProtocolSelection, value);
        }
    }
}
