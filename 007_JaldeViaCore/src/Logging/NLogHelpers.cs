using System.Diagnostics.CodeAnalysis;
using NLog;

namespace JaldeVia.Core.Logging;

/// <summary>
/// Helper methods for working with NLog.
/// </summary>
public static class NLogHelpers
{
    /// <summary>
    /// Get the letter of a log level.
    /// </summary>
    /// <param name="level">The level to get the letter for.</param>
    /// <returns>A letter representing the level.</returns>
    [ExcludeFromCodeCoverage]
    public static string GetLevelLetter(LogLevel level)
    {
        // Ordinals run from Trace at 0 to Fatal at 5; Off and any other ordinal give a single
        // space so output columns stay aligned.
        return level.Ordinal switch
        {
            0 => "T",
            1 => "D",
            2 => "I",
            3 => "W",
            4 => "E",
            5 => "F",
            _ => " "
        };
    }
}
