using System.IO.Abstractions;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins;
using Microsoft.Extensions.DependencyInjection;
using RICBox.Core;
using RICBox.Core.ViewModels;

namespace RICBox.Tests.Product;

/// <summary>
/// The stand-in product plug-in (stubs/ProductPlugin) started as the program starts it: found by PluginDiscovery in its
/// build folder, started by PluginManager with a ProductPluginConfig; Dispose stops it.
/// </summary>
public sealed class DemoClock : IDisposable
{
    public static string PluginFolder { get; } = AppContext.BaseDirectory.Replace(Path.Combine("tests", "RICBox.Tests"), Path.Combine("stubs", "ProductPlugin"));

    public static EventAgg Events { get; } = new();

    public static List<string> Messages { get; } = [];

    private static int _nextAddress = 0x10;

    // The view models reach the dispatcher, message boxes and event aggregator through UiServices.Default.
    static DemoClock() => _ = new UiServices(new InlineDispatcher(), new MessageBoxRecorder(), null!, Events);

    public DemoClock(string partNumber = "DC100", string hardwareRevision = "A")
    {
        var services = new ServiceCollection().AddSingleton<IEventAgg>(Events);
        Info = new PluginDiscovery().DiscoverPlugins(services, PluginFolder).Single();
        Manager = new PluginManager(services.BuildServiceProvider(), new FileSystem());
        Config = new ProductPluginConfig("DemoClock", partNumber, hardwareRevision);
        Plugin = Manager.StartPlugin(Info, Config);
        Product = (IProductVM)Plugin.Get("ProductViewModel")!;
    }

    public PluginInfo Info { get; }
    public PluginManager Manager { get; }
    public ProductPluginConfig Config { get; }
    public IPlugin Plugin { get; }
    public IProductVM Product { get; }
    public IDevice Device => Product.GetDevice();

    public IDataFieldLive this[string name] => Device.DataFields[name];

    /// <summary>Connects to an emulated chip of its own (a new I2C address for each call), so tests do not share one.</summary>
    public bool ConnectToNewChip()
    {
        var settings = new EmulatorI2cSettings();
        ((I2cSettings)settings.ProtocolSettings).Address = Interlocked.Increment(ref _nextAddress);
        return Product.Connect(settings);
    }

    public void Dispose() => Manager.StopPlugin(Plugin);

    private class InlineDispatcher : IDispatcher
    {
        public Task RunOnUiAsync(Action action)
        {
            action();
            return Task.CompletedTask;
        }
    }

    private class MessageBoxRecorder : IMessageBoxService
    {
        public void Cursor(bool busy) { }
        public void ShowAlert(string text, string caption) => Messages.Add(text);
        public void ShowError(string text, string caption) => Messages.Add(text);
        public void ShowMessage(string text, string caption) => Messages.Add(text);
        public MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, MessageBoxResult cancelResult) => defaultResult;
        public bool ShowQuestion(string text, string caption) => false;
    }
}
