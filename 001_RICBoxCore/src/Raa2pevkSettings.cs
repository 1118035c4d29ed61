using JaldeVia.Core.Raa2pevk;
using RICBox.Core.Converters;
using RICBox.Core.Settings;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for a PCMBUS connection using an RAA2P1 EVK as adapter.
    /// Contains specialized RAA2P1 EVK settings and common RAA2P1 EVK connection settings.
    /// </summary>
    public record Raa2pevkSettings : ConnectionSettings<Raa2pevkAdapterSettings>
    {

    }
}
