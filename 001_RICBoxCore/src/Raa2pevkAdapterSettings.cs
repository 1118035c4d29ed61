/*
 * Adapter settings holding a flavour, port, interface, address, speed, channel and SafeSPI mode.
 * Speed is a string, while Address and Channel are integers.
 */
namespace RICBox.Core;

public record Raa2pevkAdapterSettings : AdapterSettings
{
  public Raa2pevkFlavour Flavour { get; set; }
  public string Port { get; set; }
  public Raa2pevkInterface Interface { get; set; } = Raa2pevkInterface.LS_UART_1W;
  public int Address { get; set; }
  public string Speed { get; set; }
  public int Channel { get; set; }
  public SafeSPIMode Mode { get; set; }
}
