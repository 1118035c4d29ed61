// Stand-in for a product plug-in from outside the repo: the .NET side of the DemoClock stand-in driver (stubs/python).
using JaldeVia.Core.Events;
using JaldeVia.Core.Logging;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Python;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using Python.Runtime;
using RICBox.Core;
using RICBox.Core.ViewModels;
using System.IO;

namespace RICBox.ProductPlugin;

public class DemoClockPluginFactory : IPluginFactory
{
    public const string Name = "DemoClock";
    public const string PythonPackage = "democlock";

    public Type PluginType => typeof(DemoClockPlugin);

    public Manifest Manifest { get; } = new ProductManifest
    {
        Name = Name,
        Description = "DemoClock clock generator (stand-in product on an emulated chip)",
        ProductFamily = "DemoClock",
        ProductFamilies = ["DemoClock"],
        PythonPackage = PythonPackage,
        Products =
        [
            new() { ProductFamily = "DemoClock", PartNumber = "DC100", HardwareRevision = "A", DisplayString = "DC100 rev A" },
            new() { ProductFamily = "DemoClock", PartNumber = "DC100", HardwareRevision = "B", DisplayString = "DC100 rev B" },
        ],
    };

    public void Configure(IServiceCollection services) => services.AddTransient<DemoClockPlugin>();
}

/// <summary>
/// Starts Python in the venv PluginManager names (unless it runs already; a missing venv is made where PluginManager
/// looks by default), installs the driver from the tarball beside this assembly, logs the driver's records under
/// Configure.PythonLoggerName, and builds the product and its view model.
/// </summary>
public class DemoClockPlugin(IEventAgg eventAggregator) : ProductPluginBase(eventAggregator)
{
    private DemoClockProduct? _product;
    private DemoClockProductVM? _productVM;
    private PythonLogProvider? _pythonLog;

    public override void Initialize(ProductPluginConfig config)
    {
        base.Initialize(config);
        if (PyEnvironment.Current is null)
        {
            var env = new PyEnvironment();
            if (Directory.Exists(config.PyenvPath))
                env.InitializeRICBoxDevelopmentEnvironment(config.PyenvPath);
            else
                env.CreateRICBoxVirtualEnvironment(DemoClockPluginFactory.Name);
        }
        PyEnvironment.Current!.InstallRICBoxPlugin(Path.GetDirectoryName(GetType().Assembly.Location)!, DemoClockPluginFactory.PythonPackage);
        _pythonLog = new PythonLogProvider();
        _pythonLog.LogEvent += LogManager.GetLogger(Configure.PythonLoggerName).Log;
        _product = new DemoClockProduct(config.PartNumber!, config.HardwareRevision!);
        _productVM = new DemoClockProductVM();
        _productVM.Initialize(_product);
    }

    public override object? Get(string name) => name switch
    {
        "ProductViewModel" => _productVM,
        "ProductOverview" => GetOverview(),
        "ProductPowerEstimateReport" => GetPowerEstimate(),
        "ProductReference" => _productVM?.References,
        "DriverInfo" => _productVM?.DriverInfo,
        "DiagramXml" => GetDiagramXml(),
#if WINDOWS
        "WizardScreen" => new DemoClockWizardViewModel(eventAggregator),
        "WizardScreenNames" => DemoClockWizardViewModel.Pages.Select(page => page.DisplayName).ToList(),
        "CustomScreen" => new DemoClockCustomViewModel(eventAggregator),
#endif
        _ => null,
    };

    private object? GetOverview()
    {
        _productVM?.RefreshOverview();
        return _productVM?.Overview;
    }

    private string? GetPowerEstimate()
    {
        _productVM?.RefreshPowerEstimate();
        return _productVM?.PowerEstimate;
    }

    protected override void OnDispose()
    {
        _productVM?.Dispose();
        _product?.Dispose();
        _pythonLog?.Dispose();
        base.OnDispose();
    }
}

public class DemoClockProduct(string partNumber, string hardwareRevision) : Product(partNumber, hardwareRevision)
{
    protected override PyObject CreateProduct(string partNumber, string hardwareRevision) => PyEnvironment.Current.Invoke(scope =>
    {
        // The package may have been installed after the interpreter looked at site-packages.
        scope!.Exec($"import importlib; importlib.invalidate_caches(); from {DemoClockPluginFactory.PythonPackage}.ricbox import create_product");
        using var create = scope.Eval("create_product");
        using var pyPartNumber = new PyString(partNumber);
        using var pyHardwareRevision = new PyString(hardwareRevision);
        return create.Invoke(pyPartNumber, pyHardwareRevision);
    })!;
}

public class DemoClockProductVM : ProductVM;
