/*
 * Adapter settings holding a port, protocol, address and speed, with the protocol defaulting to
 * I2C.
 */
namespace RICBox.Core;

public record RSenseAdapterSettings : AdapterSettings
{
  public string Port { get; set; }
  public Protocol Interface { get; set; } = Protocol.I2C;
  public int Address { get; set; }
  public int Speed { get; set; }
}
