using JaldeVia.Core.Plugins;
using Semver;
using Stylet;
using System.Diagnostics;
using System.Reflection;

namespace RICBox.ViewModels;

public class AboutViewModel : Screen
{
    private readonly IPluginDiscovery _pluginDiscovery;

    public AboutViewModel(IPluginDiscovery pluginDiscovery)
    {
        _pluginDiscovery = pluginDiscovery;
    }
    protected override void OnActivate()
    {
        base.OnActivate();
        // Keys are plugin names, so ToDictionary throws if two plugins of the same kind share a
        // name.
        Products = _pluginDiscovery.DiscoveredPlugins.Where(x => x.IsProductPlugin).ToDictionary(info => info.Name, info => GetVersionForDisplay(info.FileVersion.ProductVersion));
        Tools = _pluginDiscovery.DiscoveredPlugins.Where(x => x.IsToolPlugin).ToDictionary(info => info.Name, info => GetVersionForDisplay(info.FileVersion.ProductVersion));
        // Products and Tools are replaced, not edited in place, so bound views only refresh after
        // these notifications.
        NotifyOfPropertyChange(() => Products);
        NotifyOfPropertyChange(() => Tools);
    }

    private static string GetVersionForDisplay(string version)
    {
        // Any version style is accepted, and build metadata is dropped; for example "1.2.3+abc" is
        // shown as "1.2.3".
        if (SemVersion.TryParse(version, SemVersionStyles.Any, out var semVersion))
        {
            return semVersion.WithoutMetadata().ToString();
        }
        else
        {
            // Text that can't be parsed is shown as this word instead of raw text.
            return "Unknown";
        }
    }
    public string RICBoxVersion
    {
        get
        {
            return GetVersionForDisplay(FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
        }
    }

    public string Copyright
    {
        get
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).LegalCopyright;
        }
    }

    public Dictionary<string, string> Products { get; private set; }

    public Dictionary<string, string> Tools { get; private set; }
}
