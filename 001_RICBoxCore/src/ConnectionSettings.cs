/*
 * Generic base records give every connection a default-constructed adapter settings object, and in
 * the two-parameter form default protocol settings as well.
 */
namespace RICBox.Core
{
    public abstract record ConnectionSettings<TAdapter> : IConnectionSettings where TAdapter : IAdapterSettings, new()
    {
        public TAdapter AdapterSettings { get; set; } = new TAdapter();

        public IProtocolSettings ProtocolSettings { get; set; }

        /// <summary>
        /// Setting through the interface casts to TAdapter, so assigning another adapter's settings
        /// throws InvalidCastException.
        /// </summary>
        IAdapterSettings IConnectionSettings.AdapterSettings { get => AdapterSettings; set => AdapterSettings = (TAdapter)value; }
    }
    public abstract record ConnectionSettings<TProtocol, TAdapter> : ConnectionSettings<TAdapter> where TProtocol : IProtocolSettings, new() where TAdapter : IAdapterSettings, new()
    {
        public ConnectionSettings()
        {
            ProtocolSettings = new TProtocol();
        }
    }
}
