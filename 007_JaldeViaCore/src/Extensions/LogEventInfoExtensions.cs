/*
 * Formats an NLog event as one line: the time to ten-thousandths of a second, the level letter
 * from NLogHelpers, then the formatted message.
 */
using NLog;
using JaldeVia.Core.Logging;

namespace JaldeVia.Core.Extensions
{
    public static class LogEventInfoExtensions
    {
        public static string ToFormattedLogString(this LogEventInfo logEvent)
        {
            string ts = logEvent.TimeStamp.ToString(@"HH:mm:ss.ffff");

            return $"{ts} {NLogHelpers.GetLevelLetter(logEvent.Level)} {logEvent.FormattedMessage}";
        }
    }
}
