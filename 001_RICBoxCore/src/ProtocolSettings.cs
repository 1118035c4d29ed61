/*
 * Provides the protocol settings base with a factory for four bus protocols, plus I2C settings
 * whose constructor sets working defaults that SMBus-like settings inherit.
 */
namespace RICBox.Core
{
    public abstract record ProtocolSettings : IProtocolSettings
    {
        public static IProtocolSettings New(Protocol protocol)
        {
            IProtocolSettings settings;

            // Only I2C, SPI, SMBusLike and SPMI are built; OWI, Raa2pevk or any other value
            // returns null.
            switch (protocol)
            {
                case Protocol.I2C:
                    settings = new I2cSettings();
                    break;
                case Protocol.SPI:
                    settings = new SpiSettings();
                    break;
                case Protocol.SMBusLike:
                    settings = new SmbusLikeSettings();
                    break;
                case Protocol.SPMI:
                    settings = new SpmiSettings();
                    break;
                default:
                    return null;
            }
            return settings;
        }

        public virtual bool AllowAutoDetect { get; set; }

        public virtual int OffsetSize { get; set; }
    }

    public record I2cSettings : ProtocolSettings
    {
        public int Address { get; set; }

        public int ClockRate { get; set; }

        public override bool AllowAutoDetect { get; set; }

        public override int OffsetSize { get; set; }

        /// <summary>
        /// New instances start with a clock rate of 100000, auto-detect enabled, an offset size of
        /// 1 and an address of 0, and SmbusLikeSettings gets the same values through this
        /// constructor.
        /// </summary>
        public I2cSettings() : base()
        {
            ClockRate = 100000;
            AllowAutoDetect = true;
            OffsetSize = 1;
        }
    }

    public record SmbusLikeSettings : I2cSettings
    {
    }
}
