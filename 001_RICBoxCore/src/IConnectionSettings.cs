namespace RICBox.Core;

public interface IConnectionSettings
{
    /// <summary>
    /// The adapter settings for this connection.
    /// </summary>
    IAdapterSettings AdapterSettings { get; set; }

    /// <summary>
    /// The protocol settings for this connection.
    /// </summary>
    IProtocolSettings ProtocolSettings { get; set; }
}
