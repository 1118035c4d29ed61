using JaldeVia.Core.I2c;
using JaldeVia.Core.I3C;
using JaldeVia.Core.Spi;
using RICBox.Core.Converters;
using RICBox.Core.Settings;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for an I2C connection using an Aardvark as adapter.
    /// Contains specialized I2C settings, common Aardvark connection settings, and common communication settings for Aardvark connections.
    /// </summary>
    public record AardvarkI2cSettings : ConnectionSettings<I2cSettings, AardvarkSettings>
    {
    }

    /// <summary>
    /// Immutable settings record for an SMBus-Like connection using an Aardvark as adapter.. Contains specialized SMBus-Like settings,
    /// common Aardvark connection settings, and common communication settings for Aardvark connections.
    /// </summary>
    public record AardvarkSmbusLikeSettings : ConnectionSettings<SmbusLikeSettings, AardvarkSettings>
    {
    }

    /// <summary>
    /// Immutable settings record for an SPI connection using an Aardvark as adapter.
    /// Contains specialized SPI settings, common Aardvark connection settings, and common communication settings for Aardvark connections.
    /// </summary>
    public record AardvarkSpiSettings : ConnectionSettings<SpiSettings, AardvarkSettings>
    {
    }
}
