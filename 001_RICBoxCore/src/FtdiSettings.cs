/*
 * Adapter settings that add Channel and Index, both held as strings rather than numbers.
 */
namespace RICBox.Core;

public record FtdiSettings : AdapterSettings
{
  public string Channel { get; set; }
  public string Index { get; set; }
}
