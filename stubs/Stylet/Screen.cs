// Stand-in for Stylet's screen types: IScreen and Screen with the activate / deactivate / close lifecycle.
using System.Windows;

namespace Stylet;

public interface IViewAware
{
    UIElement? View { get; }

    void AttachView(UIElement view);
}

public interface IHaveDisplayName
{
    string DisplayName { get; set; }
}

public interface IChild
{
    object? Parent { get; set; }
}

/// <summary>
/// A conductor that a child can ask to close it.
/// </summary>
public interface IChildDelegate
{
    void CloseItem(object item, bool? dialogResult = null);
}

public class DeactivationEventArgs : EventArgs
{
}

public interface IScreen : IViewAware, IHaveDisplayName, IChild
{
    bool IsActive { get; }

    void Activate();

    void Deactivate();

    void Close();

    Task<bool> CanCloseAsync();

    event EventHandler? Activated;

    event EventHandler<DeactivationEventArgs>? Deactivated;

    event EventHandler? Closed;
}

public class Screen : PropertyChangedBase, IScreen
{
    private enum State { Initial, Active, Deactivated, Closed }

    private State _state = State.Initial;
    private bool _hasBeenActivated;
    private string _displayName;
    private object? _parent;

    public Screen()
    {
        _displayName = GetType().Name;
    }

    public string DisplayName
    {
        get => _displayName;
        set => SetAndNotify(ref _displayName, value);
    }

    public object? Parent
    {
        get => _parent;
        set => SetAndNotify(ref _parent, value);
    }

    public UIElement? View { get; private set; }

    public bool IsActive => _state == State.Active;

    public event EventHandler? Activated;

    public event EventHandler<DeactivationEventArgs>? Deactivated;

    public event EventHandler? Closed;

    /// <summary>
    /// Raised by <see cref="RequestClose"/> when no conductor owns this screen; the window manager closes the window.
    /// </summary>
    internal event EventHandler<bool?>? CloseRequested;

    /// <summary>
    /// The screen counts as active while its initial activation runs, so children it activates there become active too.
    /// </summary>
    void IScreen.Activate()
    {
        if (_state == State.Active)
            return;
        _state = State.Active;
        NotifyOfPropertyChange(nameof(IsActive));
        if (!_hasBeenActivated)
        {
            _hasBeenActivated = true;
            OnInitialActivate();
        }
        OnActivate();
        Activated?.Invoke(this, EventArgs.Empty);
    }

    void IScreen.Deactivate()
    {
        if (_state != State.Active)
            return;
        _state = State.Deactivated;
        NotifyOfPropertyChange(nameof(IsActive));
        OnDeactivate();
        Deactivated?.Invoke(this, new DeactivationEventArgs());
    }

    void IScreen.Close()
    {
        if (_state == State.Closed)
            return;
        ((IScreen)this).Deactivate();
        _state = State.Closed;
        View = null;
        OnClose();
        Closed?.Invoke(this, EventArgs.Empty);
    }

    public virtual Task<bool> CanCloseAsync() => Task.FromResult(true);

    /// <summary>
    /// Asks the owning conductor, or else the window showing this screen, to close it.
    /// </summary>
    public virtual void RequestClose(bool? dialogResult = null)
    {
        if (Parent is IChildDelegate conductor)
            conductor.CloseItem(this, dialogResult);
        else
            CloseRequested?.Invoke(this, dialogResult);
    }

    public void AttachView(UIElement view)
    {
        if (ReferenceEquals(View, view))
            return;
        View = view;
        if (view is FrameworkElement element)
        {
            element.Loaded += (sender, e) =>
            {
                if (ReferenceEquals(View, sender))
                    OnViewLoaded();
            };
        }
    }

    protected virtual void OnInitialActivate()
    {
    }

    protected virtual void OnActivate()
    {
    }

    protected virtual void OnDeactivate()
    {
    }

    protected virtual void OnClose()
    {
    }

    protected virtual void OnViewLoaded()
    {
    }
}

public static class ScreenExtensions
{
    public static void TryActivate(object? item) => (item as IScreen)?.Activate();

    public static void TryDeactivate(object? item) => (item as IScreen)?.Deactivate();

    public static void TryClose(object? item) => (item as IScreen)?.Close();

    /// <summary>
    /// Activates, deactivates and closes <paramref name="child"/> whenever <paramref name="parent"/> is.
    /// </summary>
    public static void ConductWith(this IScreen child, IScreen parent)
    {
        parent.Activated += (s, e) => child.Activate();
        parent.Deactivated += (s, e) => child.Deactivate();
        parent.Closed += (s, e) => child.Close();
    }
}
