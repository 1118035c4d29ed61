using JaldeVia.Core.Rsense;
using RICBox.Core.Converters;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for a built in Rsense connection using an R-Sense+ board as adapter.
    /// Contains specialized Rsense settings and common RSense connection settings.
    /// </summary>
    public record RSenseSettings : ConnectionSettings<RSenseAdapterSettings>
    {

    }
}
