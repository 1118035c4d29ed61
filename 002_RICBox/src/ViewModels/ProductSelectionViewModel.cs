/*
 * Lists the discovered product plugins grouped by product family, lets the user pick a family and
 * a product, and loads the chosen plugin. Each activation re-reads the manifests and rebuilds the
 * family list. That selects the first family and, through its setter, the first product. Loading
 * runs on a background task behind the busy overlay. Afterwards it navigates to the wizard or to
 * the product container, as the loaded context's host configuration says.
 */
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Plugins;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Core.Services;
using Stylet;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RICBox.ViewModels;

public class ProductSelectionViewModel : Screen
{
    private readonly IMessageBoxService _messageBoxService;
    private readonly INavigationController _navigationController;
    private readonly IPluginDiscovery _pluginDiscovery;
    private readonly IPluginService _pluginService;
    private static Logger _logger = LogManager.GetCurrentClassLogger();
    private ProductFamilyViewModel? _selectedFamily;
    private ProductManifest.Product? _selectedProduct;

    public ProductSelectionViewModel(
        IMessageBoxService messageBoxService,
        INavigationController navigationController,
        IPluginDiscovery pluginDiscovery,
        IPluginService pluginService)
    {
        _messageBoxService = messageBoxService;
        _navigationController = navigationController;
        _pluginDiscovery = pluginDiscovery;
        _pluginService = pluginService;
    }

    public IReadOnlyList<ProductFamilyViewModel> ProductFamilies { get; private set; }

    public IReadOnlyList<PluginInfo> PluginInfos { get; private set; }

    /// <summary>
    /// Recomputed on every read from PluginInfos, keeping only manifests that are ProductManifest.
    /// </summary>
    public IReadOnlyList<ProductManifest> Manifests => PluginInfos.Select(x => x.Manifest).OfType<ProductManifest>().ToList();

    public ProductFamilyViewModel? SelectedFamily
    {
        get => _selectedFamily;
        set
        {
            // SetAndNotify returns true only on a real change, so reselecting the same family
            // keeps the chosen product. A new family selects its first product, or null if it has
            // none.
            if (SetAndNotify(ref _selectedFamily, value))
            {
                SelectedProduct = _selectedFamily?.Products?.FirstOrDefault();
            }
        }
    }

    public ProductManifest.Product? SelectedProduct
    {
        get => _selectedProduct;
        set
        {
            SetAndNotify(ref _selectedProduct, value);
            // Raised on every set so that the load action's enabled state follows the selection.
            NotifyOfPropertyChange(() => CanLoadProductPlugin);
        }
    }

    public bool CanLoadProductPlugin => SelectedFamily != null && SelectedProduct != null;

    private List<PluginInfo> GetPluginInfos()
    {
        // A null DiscoveredPlugins gives an empty list.
        return _pluginDiscovery.DiscoveredPlugins?.Where(x => x.IsProductPlugin).ToList() ?? [];
    }

    protected override void OnActivate()
    {
        base.OnActivate();

        _pluginDiscovery.RefreshManifests();
        PluginInfos = GetPluginInfos();
        NotifyOfPropertyChange(() => PluginInfos);

        var families = new List<ProductFamilyViewModel>();
        foreach (var manifest in Manifests)
        {
            // A manifest with a single ProductFamily becomes one family with all its products. A
            // manifest that lists ProductFamilies becomes one family per name, each holding only
            // the products whose ProductFamily matches that name, ignoring case. For families A
            // and B, a product tagged b goes to B. Manifests with neither are skipped with a
            // warning.
            if (!string.IsNullOrWhiteSpace(manifest.ProductFamily))
            {
                families.Add(new ProductFamilyViewModel
                {
                    Name = manifest.ProductFamily,
                    Products = manifest.Products.ToList(),
                    Description = manifest.Description
                });
            }
            else if (manifest.ProductFamilies?.Any() == true)
            {
                foreach (var productFamily in manifest.ProductFamilies)
                {
                    families.Add(new ProductFamilyViewModel
                    {
                        Name = productFamily,
                        Products = manifest.Products.Where(p => string.Equals(p.ProductFamily, productFamily, System.StringComparison.OrdinalIgnoreCase)).ToList(),
                        Description = manifest.Description
                    });
                }
            }
            else
            {
                _logger.Warn($"Ignoring {manifest.Name} manifest; it does not have a valid {nameof(manifest.ProductFamily)} or {nameof(manifest.ProductFamilies)}");
            }
        }
        ProductFamilies = families;
        NotifyOfPropertyChange(() => ProductFamilies);

        // Null when no family was found, which leaves CanLoadProductPlugin false.
        SelectedFamily = ProductFamilies.FirstOrDefault();
    }

    public void NavigateBackToHome()
    {
        _navigationController.NavigateToHome();
    }

    public async Task LoadProductPlugin()
    {
        if (!CanLoadProductPlugin)
        {
            return;
        }

        _navigationController.ShowBusyOverlay();

        try
        {
            var config = new ProductPluginConfig(
                SelectedFamily!.Name,
                SelectedProduct!.PartNumber,
                SelectedProduct.HardwareRevision);

            // Plugin loading runs on a thread-pool thread. A PluginLoadException is shown as an
            // error and leaves this screen open, while other exceptions propagate. The overlay is
            // hidden in every case.
            var context = await Task.Run(() => _pluginService.LoadProductPlugin(config));

            if (context.HostConfiguration.ShowWizardForNewProduct)
            {
                _navigationController.NavigateToWizard(context);
            }
            else
            {
                _navigationController.NavigateToProductContainer(context);
            }
        }
        catch (PluginLoadException ex)
        {
            _messageBoxService.ShowError(ex.Message, "Plugin Error");
        }
        finally
        {
            _navigationController.HideBusyOverlay();
        }
    }
}

public class ProductFamilyViewModel
{
    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Starts as an empty list, so a family built without products still has a non-null Products.
    /// </summary>
    public List<ProductManifest.Product> Products { get; init; } = new();
}
