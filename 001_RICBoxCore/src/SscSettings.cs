using JaldeVia.Core.Ssc;
using RICBox.Core.Converters;

namespace RICBox.Core
{
    /// <summary>
    /// Immutable settings record for a Small Signal Control connection.
    /// Contains specialized SSC adapter settings and common SSC connection settings.
    /// </summary>
    public record SscSettings : ConnectionSettings<SscAdapterSettings>
    {
    }
}
