using JaldeVia.Core.I3C;
using JaldeVia.Core.Spmi;
using RICBox.Core.Converters;
using RICBox.Core.Settings;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for an SPMI connection using the emulator as adapter.
    /// Contains specialized SPMI settings, common emulator connection settings, and common communication settings for emulator connections.
    /// </summary>
    public record EmulatorSpmiSettings : ConnectionSettings<SpmiSettings, EmulatorSettings>
    {
    
    }

    /// <summary>
    /// Immutable settings record for an SMBus-Like connection using the emulator as adapter.. Contains specialized SMBus-Like settings,
    /// common emulator connection settings, and common communication settings for emulator connections.
    /// </summary>
    public record EmulatorSmbusLikeSettings : ConnectionSettings<SmbusLikeSettings, EmulatorSettings>
    {

    }

    /// <summary>
    /// Immutable settings record for an SPI connection using the emulator as adapter.
    /// Contains specialized SPI settings, common emulator connection settings, and common communication settings for emulator connections.
    /// </summary>
    public record EmulatorSpiSettings : ConnectionSettings<SpiSettings, EmulatorSettings>
    {

    }
}
