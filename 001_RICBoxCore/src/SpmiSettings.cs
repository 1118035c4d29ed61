/*
 * SPMI protocol settings with a device address, auto-detection off by default and OffsetSize
 * defaulting to 8.
 */
namespace RICBox.Core;

using JaldeVia.Core.Abstractions.Protocol;

public record SpmiSettings : ProtocolSettings
{
  public int Address { get; set; }

  public override int OffsetSize { get; set; } = 8;
  public override bool AllowAutoDetect { get; set; } = false;
}
