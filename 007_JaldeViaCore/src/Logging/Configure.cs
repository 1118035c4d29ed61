using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using NLog.Time;

namespace JaldeVia.Core.Logging;

/// <summary>
/// Configuration methods for NLog.
/// </summary>
public static class Configure
{
    /// <summary>
    /// Created once in the static constructor and kept for the process lifetime so debugger attach
    /// and detach keep reconfiguring logging.
    /// </summary>
    private static readonly DebugWatcher _debugWatcher;

    /// <summary>
    /// Target names are the lookup keys for GetTarget, EnableTarget and DisableTarget, so each must
    /// stay unique and match GetTargetName.
    /// </summary>
    private const string DebuggerTargetName = "Debugger Target";
    private const string MemoryEventTargetName = "Memory Event Target";
    private const string FileTargetName = "File Target";
    private const string TraceTargetName = "Trace Logger";

    /// <summary>
    /// Logger name supplied to Python API instances.
    /// </summary>
    public const string PythonLoggerName = "Python";

    /// <summary>
    /// Logger name supplied to plugin UI instances for the UI progress page.
    /// </summary>
    public const string UiLoggerName = "UI";

    /// <summary>
    /// Shared by the debugger, trace and file targets; exceptions print with data and up to ten
    /// inner exceptions.
    /// </summary>
    private const string DefaultLayout = "${time} ${logger:shortName=true} ${level:uppercase=true:padding=-5} ${message} ${exception:format=toString,Data:maxInnerExceptionLevel=10}";

    private const string LogFileName = "RICBox.log";
    /// <summary>
    /// The shortdate renderer gives one archive name per day, and MaxArchiveFiles keeps at most
    /// seven of them.
    /// </summary>
    private const string ArchiveLogFileName = "RICBox ${shortdate}.log";

    static Configure()
    {
        // The handler is attached before any Activate method runs, so a debugger change after
        // startup always edits the current configuration.
        _debugWatcher = new DebugWatcher();
        _debugWatcher.DebuggerChanged += DebugWatcher_DebuggerChanged;
    }

    [ExcludeFromCodeCoverage]
    private static void DebugWatcher_DebuggerChanged(object? sender, DebugEventArgs e)
    {
        // Wraps the live configuration, so changes apply to it in place and only take effect on
        // loggers after ReconfigExistingLoggers.
        ILoggingConfiguration config = new LoggingConfigurationAdapter(LogManager.Configuration);
        if (e.IsAttached)
        {
            AddDebuggerTarget(config);
            LogManager.ReconfigExistingLoggers();
            // Logged after reconfiguring so the message itself reaches the new debugger target.
            LogManager.GetCurrentClassLogger().Trace("Debugger attached, debug console log enabled");
        }
        else
        { 
            // Removing by name also covers the case where the target was never added because no
            // debugger was attached at startup.
            RemoveDebuggerTarget(config);
            LogManager.ReconfigExistingLoggers();
        }
    }

    /// <summary>
    /// Sets up default logging configuration, this will reset LogManager.Configuration to default.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static void ActivateDefaultConfig()
    {
        // A fresh configuration replaces any earlier one whole, including targets added by the
        // debugger handler.
        LoggingConfiguration config = new();
        SetupDefaultConfig(new LoggingConfigurationAdapter(config));
        LogManager.Configuration = config;
        // Set after assigning the configuration; every Activate method replaces the time source
        // the same way.
        TimeSource.Current = new HighResolutionTimeSource();
    }

    /// <summary>
    /// Sets up debug only configuration, this will reset LogManager.Configuration to default.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static void ActivateDebugOnlyConfig()
    {
        LoggingConfiguration config = new();
        SetupDebugOnlyConfig(new LoggingConfigurationAdapter(config));
        LogManager.Configuration = config;
        TimeSource.Current = new HighResolutionTimeSource();
    }

    /// <summary>
    /// Sets up trace only configuration, this will reset LogManager.Configuration to default.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static void ActivateTraceOnlyConfig()
    {
        LoggingConfiguration config = new();
        AddTraceTarget(new LoggingConfigurationAdapter(config));
        LogManager.Configuration = config;
        TimeSource.Current = new HighResolutionTimeSource();
    }

    /// <summary>
    /// Configure the app logging target to call a supplied callback.
    /// </summary>
    /// <param name="handler">The callback to invoke.</param>
    /// <exception cref="InvalidOperationException">If the log target is invalid.</exception>
    [ExcludeFromCodeCoverage]
    public static void AttachMemoryTargetHandler(EventHandler<LogEventInfo> handler)
    {
        // Null from GetTarget, or a target of another type under that name, both fail here.
        if (GetTarget(LogTarget.MemoryEvent) is not MemoryEventTarget memoryTarget)
        {
            throw new InvalidOperationException("Unable to locate memory target. Is the memory target configured?");
        }

        // Handlers run on the logging thread that writes the event, once per event.
        memoryTarget.EventsReceived += handler;
    }

    /// <summary>
    /// Detach the previously attached memory target handler.
    /// </summary>
    /// <param name="handler">The callback to detach.</param>
    /// <exception cref="InvalidOperationException">If the log target is invalid.</exception>
    [ExcludeFromCodeCoverage]
    public static void DetachMemoryTargetHandler(EventHandler<LogEventInfo> handler)
    {
        if (GetTarget(LogTarget.MemoryEvent) is not MemoryEventTarget memoryTarget)
        {
            throw new InvalidOperationException("Unable to locate memory target. Is the memory target configured?");
        }

        // Removing a handler that was never attached does nothing.
        memoryTarget.EventsReceived -= handler;
    }

    /// <summary>
    /// Get a defined log target.
    /// </summary>
    /// <param name="targetType">The target to get.</param>
    /// <returns>The target instance.</returns>
    [ExcludeFromCodeCoverage]
    public static Target GetTarget(LogTarget targetType)
    {
        // Returns null when the target is not in the current configuration, such as the debugger
        // target with no debugger attached.
        return LogManager.Configuration.FindTargetByName(GetTargetName(targetType));
    }

    /// <summary>
    /// Enable a log target.
    /// </summary>
    /// <param name="targetType">The target to enable.</param>
    /// <param name="maxLevel">The maximum logging level to enable on this target.</param>
    [ExcludeFromCodeCoverage]
    public static void EnableTarget(LogTarget targetType, LogLevel maxLevel)
    {
        // A target with no matching rules is silently skipped, so enabling a missing target does
        // nothing.
        foreach (LoggingRule rule in GetLoggingRulesForTarget(GetTargetName(targetType)))
        {
            // The minimum is always Trace, so maxLevel only caps the upper end; passing Info
            // enables Trace through Info.
            rule.SetLoggingLevels(LogLevel.Trace, maxLevel);
        }

        LogManager.ReconfigExistingLoggers();
    }

    /// <summary>
    /// Enable all log targets.
    /// </summary>
    /// <param name="maxLevel">The maximum level to enable on all targets.</param>
    [ExcludeFromCodeCoverage]
    public static void EnableAllTargets(LogLevel maxLevel)
    {
        // Missing targets are skipped by EnableTarget, so this never throws for unconfigured
        // targets.
        foreach (LogTarget target in Enum.GetValues<LogTarget>())
        {
            EnableTarget(target, maxLevel);
        }
    }

    /// <summary>
    /// Disable a log target.
    /// </summary>
    /// <param name="targetType">The target to disable.</param>
    [ExcludeFromCodeCoverage]
    public static void DisableTarget(LogTarget targetType)
    {
        foreach (LoggingRule rule in GetLoggingRulesForTarget(GetTargetName(targetType)))
        {
            // Off for both bounds leaves the rule in place, so EnableTarget can turn it back on
            // later.
            rule.SetLoggingLevels(LogLevel.Off, LogLevel.Off);
        }

        LogManager.ReconfigExistingLoggers();
    }

    /// <summary>
    /// Disable all log targets.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static void DisableAllTargets()
    {
        foreach (LogTarget target in Enum.GetValues<LogTarget>())
        {
            DisableTarget(target);
        }
    }

    /// <summary>
    /// The debugger target is added only if a debugger is attached now; later attaches are handled
    /// by the debugger watcher.
    /// </summary>
    private static void SetupDefaultConfig(ILoggingConfiguration config)
    {
        // Add debugger target if VS debugger is attached for debug only logging
        if (Debugger.IsAttached)
        {
            AddDebuggerTarget(config);
        }

        AddMemoryTarget(config);
        AddAsyncFileTarget(config);
    }

    private static void SetupDebugOnlyConfig(ILoggingConfiguration config)
    {
        // Add debugger target if attached
        if (Debugger.IsAttached)
        {
            AddDebuggerTarget(config);
        }
    }

    private static void AddDebuggerTarget(ILoggingConfiguration config)
    {
        DebuggerTarget debuggerTarget = new(DebuggerTargetName)
        {
            Layout = DefaultLayout
        };

        AddTarget(config, debuggerTarget);
    }

    private static void RemoveDebuggerTarget(ILoggingConfiguration config)
    {
        config.RemoveTarget(DebuggerTargetName);
    }

    private static void AddMemoryTarget(ILoggingConfiguration config)
    {
        MemoryEventTarget memoryTarget = new(MemoryEventTargetName);
        AddTarget(config, memoryTarget);
    }

    private static void AddAsyncFileTarget(ILoggingConfiguration config)
    {
        // Block makes the writing thread wait when the queue is full instead of losing log events.
        AsyncTargetWrapper asyncWrapper = new()
        {
            Name = FileTargetName,
            OverflowAction = AsyncTargetWrapperOverflowAction.Block,
            WrappedTarget = new FileTarget
            {
                FileName = Path.Combine(Core.IO.DefaultPaths.RICBoxLogPath, LogFileName),
                Layout = DefaultLayout,
                ArchiveFileName = Path.Combine(Core.IO.DefaultPaths.RICBoxLogPath, ArchiveLogFileName),
                MaxArchiveFiles = 7,
                ArchiveEvery = FileArchivePeriod.Day
            }
        };

        AddTarget(config, asyncWrapper);
    }

    private static void AddTraceTarget(ILoggingConfiguration config)
    {
        TraceTarget target = new(TraceTargetName)
        {
            Layout = DefaultLayout
        };

        AddTarget(config, target);
    }

    private static void RemoveTraceTarget(ILoggingConfiguration config)
    {
        config.RemoveTarget(TraceTargetName);
    }

    /// <summary>
    /// Every target gets a rule for all levels, which EnableTarget and DisableTarget later narrow
    /// by level.
    /// </summary>
    private static void AddTarget(ILoggingConfiguration config, Target target)
    {
        config.AddTarget(target);
        config.AddRuleForAllLevels(target);
    }

    [ExcludeFromCodeCoverage]
    private static string? GetTargetName(LogTarget targetType)
    {
        // Unknown values give null, which finds no target and so leaves rules unchanged.
        return targetType switch
        {
            LogTarget.Debugger => DebuggerTargetName,
            LogTarget.MemoryEvent => MemoryEventTargetName,
            LogTarget.File => FileTargetName,
            LogTarget.Trace => TraceTargetName,
            _ => null
        };
    }

    [ExcludeFromCodeCoverage]
    private static List<LoggingRule> GetLoggingRulesForTarget(string targetName)
    {
        List<LoggingRule> rules = [];

        LoggingConfiguration config = LogManager.Configuration;
        // Rules are compared by target instance, so only rules bound to this exact configured
        // target are returned.
        if (config.FindTargetByName(targetName) is { } target)
        {
            rules.AddRange(config.LoggingRules.Where(r => r.Targets.Contains(target)));
        }

        return rules;
    }

    /// <summary>
    /// Adapts the NLog LoggingConfiguration class to the ILoggingConfiguration interface.
    /// </summary>
    /// <param name="config">The LoggingConfiguration instance.</param>
    private class LoggingConfigurationAdapter(LoggingConfiguration config) : ILoggingConfiguration
    {
        /// <summary>
        /// Adds a rule for all log levels on the target, writing to all loggers.
        /// </summary>
        /// <param name="target">The target.</param>
        [ExcludeFromCodeCoverage]
        public void AddRuleForAllLevels(Target target) => config.AddRuleForAllLevels(target);

        /// <summary>
        /// Adds a target to this configuration.
        /// </summary>
        /// <param name="target">The target to add.</param>
        [ExcludeFromCodeCoverage]
        public void AddTarget(Target target) => config.AddTarget(target);

        /// <summary>
        /// Removes a target from this configuration.
        /// </summary>
        /// <param name="name">The target name to remove.</param>
        [ExcludeFromCodeCoverage]
        public void RemoveTarget(string name) => config.RemoveTarget(name);
    }
}
