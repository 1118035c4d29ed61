/*
 * Builds the configuration sidebar tab as a tree of conducted screens from the product's current
 * configuration view. The search tab comes first, then one tab per composite holding its group
 * tabs, then one tab per top-level group. Tabs are created once, on first activation, from the
 * injected factories, and each receives the context read from the parent. Field lists are resolved
 * from canonical names through the product's data field map.
 */
using RICBox.Core;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;

namespace RICBox.ViewModels;

public class ConfigurationViewModel
    : Conductor<IScreen>.Collection.OneActive,
      IHaveProductContext
{
    private readonly Func<ConfigurationSearchTabViewModel> _searchTabFunc;
    private readonly Func<ConfigurationGroupTabViewModel> _groupTabFunc;
    private readonly Func<ConfigurationCompositeTabViewModel> _compositeTabFunc;

    /// <summary>
    /// Returns null when there is no parent or the parent does not supply a context.
    /// </summary>
    public ProductPluginContext Context => (Parent as IHaveProductContext)?.Context;

    public ConfigurationViewModel(
        Func<ConfigurationSearchTabViewModel> searchTabFunc,
        Func<ConfigurationGroupTabViewModel> groupTabFunc,
        Func<ConfigurationCompositeTabViewModel> compositeTabFunc)
    {
        DisplayName = ProductContainerSideBarViewModel.ConfigurationTabName;
        _searchTabFunc = searchTabFunc;
        _groupTabFunc = groupTabFunc;
        _compositeTabFunc = compositeTabFunc;
    }

    private void CreateTabs()
    {
        // Builds one group tab whose children are its indexed-field tabs followed by its subgroup
        // tabs. Subgroups are not expanded any further.
        ConfigurationGroupTabViewModel CreateGroupTab(IConfigurationViewGroupVM group)
        {
            var groupVM = _groupTabFunc();
            groupVM.Context = Context;
            groupVM.DisplayName = group.Name;
            groupVM.DataFields.AddRange(GetDataFieldVMs(group.DataFields));

            foreach (var indexedFieldGroup in group.IndexedFieldGroups)
            {
                // Each index becomes its own child tab. For example, the name "Channel {x}" with
                // index 3 gives "Channel 3".
                foreach (var (x, canonicalNames) in indexedFieldGroup.DataFields)
                {
                    var indexedFieldGroupVM = _groupTabFunc();
                    indexedFieldGroupVM.Context = Context;
                    indexedFieldGroupVM.DisplayName = indexedFieldGroup.Name.Replace("{x}", x.ToString());
                    indexedFieldGroupVM.DataFields.AddRange(GetDataFieldVMs(canonicalNames));

                    groupVM.Items.Add(indexedFieldGroupVM);
                }
            }

            foreach (var subgroup in group.SubGroups)
            {
                var subgroupVM = _groupTabFunc();
                subgroupVM.Context = Context;
                subgroupVM.DisplayName = subgroup.Name;
                subgroupVM.DataFields.AddRange(GetDataFieldVMs(subgroup.DataFields));

                groupVM.Items.Add(subgroupVM);
            }

            return groupVM;
        }

        var searchTabVM = _searchTabFunc();
        searchTabVM.Context = Context;
        Items.Add(searchTabVM);

        // Without a current configuration view, only the search tab is created.
        var configurationView = Context.Product.CurrentConfigurationView;

        if (configurationView is not null)
        {
            foreach (var composite in configurationView.Composites)
            {
                var compositeVM = _compositeTabFunc();
                compositeVM.Context = Context;
                compositeVM.DisplayName = composite.Name;

                foreach (var group in composite.Groups)
                {
                    var groupVM = CreateGroupTab(group);
                    compositeVM.Items.Add(groupVM);
                }

                Items.Add(compositeVM);
            }

            foreach (var group in configurationView.Groups)
            {
                var groupVM = CreateGroupTab(group);
                Items.Add(groupVM);
            }
        }
    }

    private IEnumerable<IDataFieldLiveVM> GetDataFieldVMs(IEnumerable<string> canonicalNames)
    {
        // The HashSet drops duplicate names, so each field appears once. The output order is not
        // guaranteed to follow the input order.
        return
            from canonicalName in new HashSet<string>(canonicalNames)
            select Context.Product.DataFieldMap[canonicalName];
    }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        CreateTabs();
        // Opens the search tab, which CreateTabs adds before any other tab.
        ActivateItem(Items.FirstOrDefault());
    }
}
