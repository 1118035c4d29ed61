// Stand-in plug-in's custom screen (net10.0-windows only): the PLL status and the driver function restore_defaults.
using JaldeVia.Core.Events;
using RICBox.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ProductPlugin;

/// <summary>
/// The Custom tab's screen (Get("CustomScreen")); its product is the one of the tab that shows it.
/// </summary>
public class DemoClockCustomViewModel(IEventAgg eventAggregator) : Screen
{
    public ProductPluginContext Context => Parent.As<IHaveProductContext>()!.Context;

    /// <summary> Through the UI mediator, as the diagram's function buttons do. </summary>
    public void RestoreDefaults() => eventAggregator.Publish(new UiInvokeFunctionRequest { Name = "restore_defaults" });
}
