using JaldeVia.Core.Events;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using Stylet;

namespace JaldeVia.UI.WPF.Common;

/// <summary>
/// Stylet bootstrapper on Microsoft.Extensions.DependencyInjection. It sets up logging, registers the event aggregator, the view and
/// window managers (views are created through the container) and the root view model, lets the subclass add its
/// services in ConfigureIoC, builds the provider and shows the one root view model in Launch.
/// </summary>
public abstract class StyletBootstrapper<TRootViewModel> : BootstrapperBase where TRootViewModel : class
{
    protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private TRootViewModel? _rootViewModel;

    protected IServiceProvider ServiceProvider { get; private set; } = null!;

    /// <summary>
    /// Created on first use; the same instance is displayed.
    /// </summary>
    protected TRootViewModel RootViewModel => _rootViewModel ??= ServiceProvider.GetRequiredService<TRootViewModel>();

    /// <summary>
    /// Sets up the log targets before anything logs.
    /// </summary>
    protected override void OnStart()
    {
        JaldeVia.Core.Logging.Configure.ActivateDefaultConfig();
    }

    protected override void ConfigureBootstrapper()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IEventAgg, EventAgg>();
        services.AddSingleton<IViewManager>(s => new ViewManager(type => ActivatorUtilities.GetServiceOrCreateInstance(s, type)));
        services.AddSingleton<IWindowManager, WindowManager>();
        services.AddSingleton<TRootViewModel>();

        ConfigureIoC(services);

        ServiceProvider = services.BuildServiceProvider();
    }

    protected virtual void ConfigureIoC(IServiceCollection services)
    {
    }

    public override object GetInstance(Type type) => ServiceProvider.GetRequiredService(type);

    protected override void Launch()
    {
        DisplayRootView(RootViewModel);
    }
}
