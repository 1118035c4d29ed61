/*
 * Hosts a tool plugin's main screen for the tool context set before activation. Activation
 * subscribes to the aggregator and makes the plugin's main screen the active item, and
 * deactivation unsubscribes. A CloseTool event for this tool's instance sends navigation home, and
 * closing the container unloads the plugin on a background task.
 */
namespace RICBox.ViewModels;

using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins.Events;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Services;
using Stylet;

public class ToolContainerViewModel : Conductor<IScreen>,
    IRequireToolContext,
    IHandleEvent<CloseTool>
{
    private readonly IEventAgg _eventAggregator;
    private readonly IPluginService _pluginService;
    private readonly INavigationController _navigationController;

    public ToolContainerViewModel(IEventAgg eventAggregator, IPluginService pluginService,
        INavigationController navigationController)
    {
        _eventAggregator = eventAggregator;
        _pluginService = pluginService;
        _navigationController = navigationController;
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        if (this.Context == null)
        {
            throw new InvalidOperationException($"This view model requires tool context but it is null");
        }

        _eventAggregator.Subscribe(this);

        // Instantiate the plugin view
        ActiveItem = Context.GetMainScreen();
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        _eventAggregator.Unsubscribe(this);
    }

    protected override async void OnClose()
    {
        base.OnClose();

        if (Context is not null)
        {
            // Unloading runs on the thread pool so the UI thread is not held. Because OnClose is
            // async void, it returns before the unload finishes.
            await Task.Run(() => _pluginService.UnloadPlugin(Context));
        }
    }

    /// <inheritdoc/>
    public void Handle(CloseTool e)
    {
        if (e.Instance is not null)
        {
            // Only a CloseTool aimed at this container's own instance navigates home; a null
            // instance is ignored.
            if (e.Instance == Context?.Instance)
            {
                _navigationController.NavigateToHome();
            }
        }
    }

    public ToolPluginContext Context { get; set; } = default!; 
}
