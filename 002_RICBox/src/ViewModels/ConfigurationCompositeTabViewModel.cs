/*
 * A tab that conducts several child screens with one active at a time and opens the first child on
 * first activation. It also carries a device id and a list of live data fields for binding.
 */
using System.Diagnostics;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels;

[DebuggerDisplay("{DisplayName}, {Items.Count} Items, {DataFields.Count} DataFields")]
public class ConfigurationCompositeTabViewModel
    : Conductor<IScreen>.Collection.OneActive,
      IRequireProductContext
{
    public ProductPluginContext Context { get; set; }
    public string DeviceId { get; set; }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        ActivateItem(Items.FirstOrDefault());
    }

    public BindableCollection<IDataFieldLiveVM> DataFields { get; } = [];
}
