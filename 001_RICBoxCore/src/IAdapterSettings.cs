namespace RICBox.Core;

/// <summary>
/// Adapter-level part of a connection's settings (port, channel, serial number, ...).
/// </summary>
public interface IAdapterSettings
{
}
