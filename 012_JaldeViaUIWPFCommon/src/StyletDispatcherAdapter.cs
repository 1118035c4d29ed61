using JaldeVia.Core;

namespace JaldeVia.UI.WPF.Common;

/// <summary>
/// IDispatcher on Stylet's Execute: runs on the WPF UI thread.
/// </summary>
public class StyletDispatcherAdapter : IDispatcher
{
    public Task RunOnUiAsync(Action action) => Stylet.Execute.OnUIThreadAsync(action);
}
