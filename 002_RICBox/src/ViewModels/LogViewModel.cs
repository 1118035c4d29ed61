/*
 * Exposes two log-level toggles that persist to application settings, plus commands to open the
 * folder of the current log file or delete that file. On activation the stored flags are copied
 * into the properties, and each setter writes back to settings only when the value actually
 * changes. Both file commands get the path from GetCurrentLogFilename and do nothing unless that
 * path is non-empty and the file exists.
 */
using NLog;
using NLog.Targets;
using NLog.Targets.Wrappers;
using JaldeVia.Core;
using JaldeVia.Core.Logging;
using Stylet;
using System;
using System.Threading.Tasks;

namespace RICBox.ViewModels
{
    public class LogViewModel : Screen
    {
        private readonly RICBox.UI.WPF.Core.IRICBoxSettings _settings;
        private readonly IExecuteShellCommand _shellExecutor;

        public LogViewModel(RICBox.UI.WPF.Core.IRICBoxSettings settings, IExecuteShellCommand shellExecutor)
        {
            _settings = settings;
            _shellExecutor = shellExecutor;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Runs on every activation. When a stored flag differs from the current field, the
            // setter writes that same value back to settings.
            RestoreFromSettings();
        }

        private void RestoreFromSettings()
        {
            ShowTrace = _settings.ShowTraceLog;
            ShowDebug = _settings.ShowDebugLog;
        }

        public async Task OpenLogFolder()
        {
            // Null means the file target (LogTarget.File) is not an async-wrapped target; an empty string means
            // the wrapped target is not a file target.
            string? logFilename = GetCurrentLogFilename();

            if (!string.IsNullOrEmpty(logFilename))
            {
                // Don't open the log file in Notepad or whatever, just the folder. The log file is locked from writing.
                var fi = new System.IO.FileInfo(logFilename);
                if (fi.Exists)
                {
                    try
                    {
                        // The file's containing folder is passed as the argument to explorer.exe.
                        // Any exception from the shell call is caught and ignored, so the command
                        // always completes normally.
                        await _shellExecutor.ExecuteAsync("explorer.exe", fi.DirectoryName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public void DeleteCurrentLogFile()
        {
            string? logFilename = GetCurrentLogFilename();
            if (!string.IsNullOrEmpty(logFilename))
            {
                var fi = new System.IO.FileInfo(logFilename);
                if (fi.Exists)
                {
                    try
                    {
                        // Any exception from Delete is swallowed, so the command gives no feedback
                        // when the file remains.
                        fi.Delete();
                    }
                    catch
                    {
                    }
                }
            }
        }

        private string? GetCurrentLogFilename()
        {
            if (Configure.GetTarget(LogTarget.File) is AsyncTargetWrapper asyncTargetWrapper)
            {
                // The file name is a layout rendered against a log event. Stamping it with the
                // current time makes time-dependent parts such as a date in the name resolve to
                // the file being written now.
                var logEvent = new LogEventInfo
                {
                    TimeStamp = DateTime.Now
                };
                return (asyncTargetWrapper.WrappedTarget as FileTarget)?.FileName.Render(logEvent) ?? string.Empty;
            }
            return null;
        }

        public bool ShowTrace
        {
            get => _showTrace;
            set
            {
                // SetAndNotify returns true only when the value changed, so redundant assignments
                // neither raise notifications nor touch settings.
                if (SetAndNotify(ref _showTrace, value))
                {
                    _settings.ShowTraceLog = value;
                }
            }
        }

        public bool ShowDebug
        {
            get => _showDebug;
            set
            {
                if (SetAndNotify(ref _showDebug, value))
                {
                    _settings.ShowDebugLog = value;
                }
            }
        }

        private bool _showTrace, _showDebug;
    }
}
