/*
 * Configure.ActivateDefaultConfig sets up NLog with an asynchronous file target and a memory
 * target. The file target's path is built from the application-data folder that
 * DefaultPaths.Environment gives, and the memory target passes each event to its handlers while
 * they are attached. ActivateTraceOnlyConfig replaces that setup, after which attaching a handler
 * throws InvalidOperationException. TempAppData answers every folder request with a temporary
 * directory, so the log file lands there.
 */
using JaldeVia.Core.IO;
using JaldeVia.Core.Logging;
using NLog;
using NLog.Targets;
using NLog.Targets.Wrappers;
using Xunit;

namespace RICBox.Tests.JaldeViaCore;

// NLog's configuration is global: not beside the product tests, which set it to see the driver's records.
[Collection("Python")]
public class LoggingTests
{
    private class TempAppData(string path) : JaldeVia.Core.Environment, JaldeVia.Core.IEnvironment
    {
        string JaldeVia.Core.IEnvironment.GetFolderPath(System.Environment.SpecialFolder folder) => path;
    }

    [Fact]
    public void ActivateDefaultConfig_writes_the_log_file_and_feeds_the_memory_handler()
    {
        var appData = Directory.CreateTempSubdirectory().FullName;
        var environment = DefaultPaths.Environment;
        // DefaultPaths.Environment is static, so the previous value is kept and restored in
        // finally.
        DefaultPaths.Environment = new TempAppData(appData);
        try
        {
            Configure.ActivateDefaultConfig();
            var received = new List<string>();
            // Tests running in parallel log too, so only this test's logger counts.
            EventHandler<LogEventInfo> handler = (_, e) => { if (e.LoggerName == nameof(LoggingTests)) received.Add(e.FormattedMessage); };
            Configure.AttachMemoryTargetHandler(handler);
            LogManager.GetLogger(nameof(LoggingTests)).Info("first");
            Configure.DetachMemoryTargetHandler(handler);
            LogManager.GetLogger(nameof(LoggingTests)).Info("second");
            // The file target sits inside an AsyncTargetWrapper and is unwrapped first; its path
            // is rendered with an empty event.
            var logFile = ((FileTarget)((AsyncTargetWrapper)Configure.GetTarget(LogTarget.File)).WrappedTarget).FileName.Render(LogEventInfo.CreateNullEvent());
            // Flush writes out the queued "second" record before the file is read.
            LogManager.Flush();
            Configure.ActivateTraceOnlyConfig();

            Assert.Equal(["first"], received);
            Assert.Equal(Path.Combine(appData, "RICBox", "logs", "RICBox.log"), logFile);
            Assert.Contains("second", File.ReadAllText(logFile));
            Assert.Throws<InvalidOperationException>(() => Configure.AttachMemoryTargetHandler(handler));
        }
        finally
        {
            LogManager.Configuration = null;
            DefaultPaths.Environment = environment;
            Directory.Delete(appData, true);
        }
    }
}
