using JaldeVia.Core.Events;

namespace JaldeVia.Core;

/// <summary>
/// The UI services that view models reach through one object.
/// </summary>
public interface IUiServices
{
    IDispatcher Dispatcher { get; }

    IMessageBoxService MessageBox { get; }

    IIODialogService IODialog { get; }

    IEventAgg EventAggregator { get; }
}

public class UiServices : IUiServices
{
    /// <summary>
    /// The last instance created, for view models that are not created through dependency injection.
    /// </summary>
    public static IUiServices? Default { get; private set; }

    public UiServices(IDispatcher dispatcher, IMessageBoxService messageBox, IIODialogService ioDialog, IEventAgg eventAggregator)
    {
        Dispatcher = dispatcher;
        MessageBox = messageBox;
        IODialog = ioDialog;
        EventAggregator = eventAggregator;
        Default = this;
    }

    public IDispatcher Dispatcher { get; }

    public IMessageBoxService MessageBox { get; }

    public IIODialogService IODialog { get; }

    public IEventAgg EventAggregator { get; }
}

/// <summary>
/// Runs work on the UI thread.
/// </summary>
public interface IDispatcher
{
    Task RunOnUiAsync(Action action);
}

public static class Execute
{
    /// <summary>
    /// Runs <paramref name="action"/> through the dispatcher of <see cref="UiServices.Default"/>, or right away when there is none.
    /// </summary>
    public static Task OnUIThreadAsync(Action action)
    {
        if (UiServices.Default is { } ui)
            return ui.Dispatcher.RunOnUiAsync(action);
        action();
        return Task.CompletedTask;
    }
}
