using NLog.Targets;

namespace JaldeVia.Core.Logging;

public interface ILoggingConfiguration
{
    void AddTarget(Target target);

    void AddRuleForAllLevels(Target target);

    void RemoveTarget(string name);
}

/// <summary>
/// The targets that <see cref="Configure"/> sets up.
/// </summary>
public enum LogTarget
{
    Debugger,
    MemoryEvent,
    File,
    Trace
}
