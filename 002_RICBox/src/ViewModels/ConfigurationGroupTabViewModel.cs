/*
 * A group tab that conducts nested child tabs with one active at a time and opens the first child
 * on first activation. DataFields holds the live fields that belong to the group itself.
 */
using System.Diagnostics;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels;

[DebuggerDisplay("{DisplayName}, {Items.Count} Items, {DataFields.Count} DataFields")]
public class ConfigurationGroupTabViewModel
    : Conductor<IScreen>.Collection.OneActive,
      IRequireProductContext
{
    public ProductPluginContext Context { get; set; }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        ActivateItem(Items.FirstOrDefault());
    }

    public BindableCollection<IDataFieldLiveVM> DataFields { get; } = [];
}
