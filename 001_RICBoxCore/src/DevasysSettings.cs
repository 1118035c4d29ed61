/*
 * Adapter settings that add a SerialNumber, held as a string, to AdapterSettings.
 */
namespace RICBox.Core;

public record DevasysSettings : AdapterSettings
{
  public string SerialNumber { get; set; }
}
