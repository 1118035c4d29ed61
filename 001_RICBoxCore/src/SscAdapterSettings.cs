/*
 * Implements IAdapterSettings directly instead of deriving from AdapterSettings, so it inherits
 * nothing from that record. It adds Baud to port, interface, address and speed.
 */
using JaldeVia.Core.Abstractions.Protocol;

namespace RICBox.Core;

public record SscAdapterSettings : IAdapterSettings
{
  public string Port { get; set; }
  public Protocol Interface { get; set; } = Protocol.I2C;
  public int Baud { get; set; }
  public int Address { get; set; }
  public int Speed { get; set; }
}
