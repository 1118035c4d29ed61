// Stand-in for Stylet's Execute: runs actions on the WPF UI thread (inline when already there or when there is no application).
using System.Windows;
using System.Windows.Threading;

namespace Stylet;

public static class Execute
{
    private static Dispatcher? UiDispatcher => Application.Current?.Dispatcher;

    private static bool OnUiThread => UiDispatcher is not { } dispatcher || dispatcher.CheckAccess();

    /// <summary>
    /// Runs at once on the UI thread; from another thread it is queued without waiting.
    /// </summary>
    public static void OnUIThread(Action action)
    {
        if (OnUiThread)
            action();
        else
            UiDispatcher!.BeginInvoke(action);
    }

    /// <summary>
    /// Runs on the UI thread and waits for it to finish.
    /// </summary>
    public static void OnUIThreadSync(Action action)
    {
        if (OnUiThread)
            action();
        else
            UiDispatcher!.Invoke(action);
    }

    /// <summary>
    /// Runs on the UI thread; the task completes when the action has run.
    /// </summary>
    public static Task OnUIThreadAsync(Action action)
    {
        if (!OnUiThread)
            return UiDispatcher!.InvokeAsync(action).Task;
        try
        {
            action();
            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(ex);
        }
    }
}
