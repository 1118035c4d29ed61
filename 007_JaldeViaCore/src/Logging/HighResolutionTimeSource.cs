/*
 * Supplies NLog timestamps from a high-resolution UTC clock, converted to local time.
 */
using NLog.Time;
using JaldeVia.Core.Util;

namespace JaldeVia.Core.Logging;

/// <summary>
/// https://github.com/NLog/NLog/wiki/Time-Source
/// </summary>
[TimeSource("HighResolution")]
public class HighResolutionTimeSource : TimeSource
{
    public override DateTime Time => HighResolutionDateTime.UtcNow.ToLocalTime();

    /// <summary>
    /// System times pass through as given, with no conversion.
    /// </summary>
    public override DateTime FromSystemTime(DateTime systemTime) => systemTime;
}
