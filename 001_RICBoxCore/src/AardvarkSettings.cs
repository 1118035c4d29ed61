/*
 * Adapter settings that add a single Port string to those inherited from AdapterSettings.
 */
namespace RICBox.Core;

public record AardvarkSettings : AdapterSettings
{
  public string Port { get; set; }
}
