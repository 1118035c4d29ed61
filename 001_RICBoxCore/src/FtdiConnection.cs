using JaldeVia.Core.I2c;
using JaldeVia.Core.I3C;
using JaldeVia.Core.Spi;
using JaldeVia.Core.Spmi;
using RICBox.Core.Converters;
using RICBox.Core.Settings;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for an I2C connection using an FTDI chip as adapter.
    /// Contains specialized I2C settings, common FTDI connection settings, and common communication settings for FTDI connections.
    /// </summary>
    public record FtdiI2cSettings : ConnectionSettings<I2cSettings, FtdiSettings>
    {
    }

    /// <summary>
    /// Immutable settings record for an SPMI connection using an FTDI chip as adapter.
    /// Contains specialized SPMI settings, common FTDI connection settings, and common communication settings for FTDI connections.
    /// </summary>
    public record FtdiSpmiSettings : ConnectionSettings<SpmiSettings, FtdiSettings>
    {
    }

    /// <summary>
    /// Immutable settings record for an SMBus-Like connection using an FTDI chip as adapter.. Contains specialized SMBus-Like settings,
    /// common FTDI connection settings, and common communication settings for FTDI connections.
    /// </summary>
    public record FtdiSmbusLikeSettings : ConnectionSettings<SmbusLikeSettings, FtdiSettings>
    {

    }

    /// <summary>
    /// Immutable settings record for an SPI connection using an FTDI chip as adapter.
    /// Contains specialized SPI settings, common FTDI connection settings, and common communication settings for FTDI connections.
    /// </summary>
    public record FtdiSpiSettings : ConnectionSettings<SpiSettings, FtdiSettings>
    {

    }
}
