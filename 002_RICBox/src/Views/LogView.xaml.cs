using AdonisUI.Controls;
using JaldeVia.Core.Logging;
using NLog;
using RICBox.ViewModels;

namespace RICBox.Views;

/// <summary>
/// The log window: shows the events of the memory log target while it is open, trace and debug
/// events only when the view model's ShowTrace / ShowDebug allow them.
/// </summary>
public partial class LogView : AdonisWindow
{
    public LogView()
    {
        InitializeComponent();

        Loaded += (_, _) => Configure.AttachMemoryTargetHandler(LogEventReceived);
        Closed += (_, _) => Configure.DetachMemoryTargetHandler(LogEventReceived);
    }

    private void LogEventReceived(object? sender, LogEventInfo e)
    {
        // Events arrive on the thread that logged them.
        Dispatcher.BeginInvoke(() =>
        {
            if (DataContext is not LogViewModel viewModel
                || (e.Level == LogLevel.Trace && !viewModel.ShowTrace)
                || (e.Level == LogLevel.Debug && !viewModel.ShowDebug))
            {
                return;
            }
            LogTextBox.AppendText($"{e.TimeStamp:HH:mm:ss.fff} {e.Level.Name.ToUpperInvariant(),-5} {e.LoggerName} {e.FormattedMessage}{System.Environment.NewLine}");
            LogTextBox.ScrollToEnd();
        });
    }
}
