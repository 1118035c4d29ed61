/*
 * Disposable source raising NLog log events received from Python logging.
 */
using NLog;

namespace JaldeVia.Core.Logging;

public interface IPythonLogProvider : IDisposable
{
    event Action<LogEventInfo> LogEvent;
}
