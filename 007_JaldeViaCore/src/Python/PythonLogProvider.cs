/*
 * Turns Python log records into NLog events. Construction fetches an app handler from Python's
 * ixtenor.logging under the interpreter lock, stores it as PythonObject, and ties its "new_record"
 * event to OnNewRecord. Each record is copied out under the lock, becomes a LogEventInfo, and goes
 * to LogEvent subscribers.
 */
using NLog;
using JaldeVia.Core.Logging;
using Python.Runtime;

namespace JaldeVia.Core.Python;

public class PythonLogProvider : PythonObjectContainer, IPythonLogProvider
{
    private readonly PythonEvent<PythonLogProvider> _newRecordEvent;

    public event Action<LogEventInfo>? LogEvent;

    public PythonLogProvider() : base()
    {
        // Runs through the environment so the import and call happen with the interpreter lock
        // held.
        Env.Invoke(this.LoadAppHandler);

        _newRecordEvent = new(this, x => x.OnNewRecord(null!), "new_record");
    }

    private void LoadAppHandler(PyModule scope)
    {
        scope.Exec("from ixtenor.logging import get_app_handler");
        this.PythonObject = scope.Eval("get_app_handler()");
    }

    protected override void OnDispose()
    {
        base.OnDispose();
        // Runs inside the Invoke in Dispose, so the event is disposed while the lock is held.
        _newRecordEvent.Dispose();
    }

    private void OnNewRecord(PyObject logRecordProxy)
    {
        // Initialized to null! only so the lambda below can assign them; they are read after the
        // lock is released.
        string name = null!;
        string msg = null!;
        string level = null!;
        string exceptionType = null!;
        string exceptionArgs = null!;
        string stackTrace = null!;

        this.Invoke(() =>
        {
            using (var pyname = logRecordProxy.GetAttr("name")) name = pyname.ToString()!;
            using (var pymsg = logRecordProxy.GetAttr("msg")) msg = pymsg.ToString()!;
            using (var pylevel = logRecordProxy.GetAttr("level_name")) level = pylevel.ToString()!;

            using (var pyexceptionType = logRecordProxy.GetAttr("exception_type"))
                exceptionType = pyexceptionType.ToString();
            using (var pyexceptionArgs = logRecordProxy.GetAttr("exception_args"))
                exceptionArgs = pyexceptionArgs.ToString();
            using (var pystackTrace = logRecordProxy.GetAttr("stack_trace"))
                stackTrace = pystackTrace.ToString();
        });

        LoggedPythonException? ex = null;
        // A blank or null exception type means the record carries no exception, so Exception stays
        // null.
        if (!string.IsNullOrWhiteSpace(exceptionType))
        {
            ex = new(msg!, exceptionType!, exceptionArgs!, stackTrace!);
        }

        var li = LogEventInfo.Create(LogLevelFromString(level!), name, msg);
        li.Exception = ex;

        LogEvent?.Invoke(li);
    }

    /// <summary>
    /// The Python level names WARNING and CRITICAL are mapped here; others go to NLog's parser,
    /// where "ERROR" gives Error and any rejected name becomes Info.
    /// </summary>
    private static LogLevel LogLevelFromString(string level)
    {
        if (level.Equals("WARNING", StringComparison.OrdinalIgnoreCase))
            return LogLevel.Warn;
        else if (level.Equals("CRITICAL", StringComparison.OrdinalIgnoreCase))
            return LogLevel.Fatal;
        try
        {
            return LogLevel.FromString(level);
        }
        catch (ArgumentException)
        {
            return LogLevel.Info;
        }
    }
}
