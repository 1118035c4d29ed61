/*
 * SPI protocol settings for mode, bit order, clock rate and three-wire wiring, which override the
 * ProtocolSettings defaults.
 */
namespace RICBox.Core;

using JaldeVia.Core.Abstractions.Protocol;

public record SpiSettings : ProtocolSettings
{
  public SpiMode Mode { get; set; }
  public SpiBitOrder BitOrder { get; set; }
  public int ClockRate { get; set; } = 1000000;
  public bool ThreeWire { get; set; }

  /// <summary>
  /// Auto-detection is on by default here, unlike SpmiSettings.
  /// </summary>
  public override bool AllowAutoDetect { get; set; } = true;
  /// <summary>
  /// Offsets default to 1 here, compared with 8 in SpmiSettings.
  /// </summary>
  public override int OffsetSize { get; set; } = 1;

}
