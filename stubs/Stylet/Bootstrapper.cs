// Stand-in for Stylet's BootstrapperBase and ApplicationLoader: starts the bootstrapper when the WPF application starts.
using System.Windows;

namespace Stylet;

/// <summary>
/// On application startup: OnStart, ConfigureBootstrapper, Configure, Launch, OnLaunch; OnExit when it exits.
/// </summary>
public abstract class BootstrapperBase
{
    public Application Application { get; private set; } = null!;

    public string[] Args { get; private set; } = [];

    public virtual void Setup(Application application)
    {
        Application = application;
        Application.Startup += (s, e) => Start(e.Args);
        Application.Exit += (s, e) => OnExit(e);
    }

    public virtual void Start(string[] args)
    {
        Args = args;
        OnStart();
        ConfigureBootstrapper();
        View.ViewManager = (IViewManager)GetInstance(typeof(IViewManager));
        Configure();
        Launch();
        OnLaunch();
    }

    /// <summary>
    /// Builds the container; <see cref="GetInstance"/> works from then on.
    /// </summary>
    protected abstract void ConfigureBootstrapper();

    public abstract object GetInstance(Type type);

    protected virtual void OnStart()
    {
    }

    protected virtual void Configure()
    {
    }

    /// <summary>
    /// Shows the root view.
    /// </summary>
    protected virtual void Launch()
    {
    }

    protected virtual void OnLaunch()
    {
    }

    protected virtual void OnExit(ExitEventArgs e)
    {
    }

    protected void DisplayRootView(object rootViewModel)
    {
        ((IWindowManager)GetInstance(typeof(IWindowManager))).ShowWindow(rootViewModel);
    }
}

/// <summary>
/// Put in App.xaml's resources; setting its Bootstrapper hooks that bootstrapper to the running application.
/// </summary>
public class ApplicationLoader : ResourceDictionary
{
    private BootstrapperBase? _bootstrapper;

    public BootstrapperBase? Bootstrapper
    {
        get => _bootstrapper;
        set
        {
            _bootstrapper = value;
            value?.Setup(Application.Current);
        }
    }
}
