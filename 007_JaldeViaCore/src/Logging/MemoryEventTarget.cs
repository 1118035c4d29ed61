using NLog;
using NLog.Targets;

namespace JaldeVia.Core.Logging;

/// <summary>
/// A NLog target to receive log events and trigger a callback.
/// </summary>
public class MemoryEventTarget : Target
{
    /// <summary>
    /// Delegate target that is called when an event is received.
    /// </summary>
    public event EventHandler<LogEventInfo>? EventsReceived;

    /// <summary>
    /// Parameterless constructor lets NLog create the target by type, leaving the name unset.
    /// </summary>
    public MemoryEventTarget() { }

    /// <summary>
    /// Create a new instance of a MemoryEventTarget with the given name.
    /// </summary>
    /// <param name="name">The target name.</param>
    public MemoryEventTarget(string name)
    {
        Name = name;
    }

    protected override void Write(LogEventInfo logEvent)
    {
        // The base Write runs first; subscribers are then invoked synchronously on the same
        // thread.
        base.Write(logEvent);
        // With no subscribers the event is dropped without being stored.
        EventsReceived?.Invoke(this, logEvent);
    }
}
