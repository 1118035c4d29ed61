using JaldeVia.Core.I2c;
using JaldeVia.Core.I3C;
using JaldeVia.Core.Spmi;
using JaldeVia.Core.Spi;
using RICBox.Core.Converters;
using RICBox.Core.Settings;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for an I2C connection using Devasys as adapter.
    /// Contains specialized I2C settings, common Devasys connection settings, and common communication settings for Devasys connections.
    /// </summary>
    public record DevasysI2cSettings : ConnectionSettings<I2cSettings, DevasysSettings>
    {
    }

    /// <summary>
    /// Immutable settings record for an SMBus-Like connection using Devasys as adapter.. Contains specialized SMBus-Like settings,
    /// common Devasys connection settings, and common communication settings for Devasys connections.
    /// </summary>
    public record DevasysSmbusLikeSettings : ConnectionSettings<SmbusLikeSettings, DevasysSettings>
    {

    }
}
