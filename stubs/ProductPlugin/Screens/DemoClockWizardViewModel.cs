// Stand-in plug-in's wizard (net10.0-windows only): two pages that set DemoClock fields through the product.
using JaldeVia.Core.Events;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Wizard;

namespace RICBox.ProductPlugin;

/// <summary>
/// The wizard that RICBox shows for a new product (Get("WizardScreen")); Finish and Cancel go back to RICBox.
/// </summary>
public class DemoClockWizardViewModel(IEventAgg eventAggregator) : WizardConductor<ProductPluginContext>(eventAggregator)
{
    public static IList<ScreenEntry<ProductPluginContext>> Pages { get; } =
    [
        new("Output", () => new DemoClockWizardPageViewModel("output_enabled", "mode")),
        new("Clock", () => new DemoClockWizardPageViewModel("output_frequency", "trim")),
    ];

    public override IList<ScreenEntry<ProductPluginContext>> Screens => Pages;
}

/// <summary>
/// A wizard page: the named fields of the product, each edited through its Value.
/// </summary>
public class DemoClockWizardPageViewModel(params string[] fields) : WizardScreen<ProductPluginContext>
{
    public IEnumerable<IDataFieldLiveVM> Fields => fields.Select(name => Context.Product!.DataFieldMap[name]);
}
