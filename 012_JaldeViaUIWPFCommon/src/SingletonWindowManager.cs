using System.Windows;
using JaldeVia.UI.WPF.Common.Extensions;
using Stylet;

namespace JaldeVia.UI.WPF.Common;

/// <summary>
/// Shows one window of a view model type at a time.
/// </summary>
public interface ISingletonWindowManager<out T> where T : class
{
    T ViewModel { get; }

    void ShowWindow();

    bool? ShowDialog();
}

public class SingletonWindowManager<T> : ISingletonWindowManager<T> where T : class
{
    private readonly IWindowManager _windowManager;
    private readonly IViewManager _viewManager;
    private readonly Func<T> _factory;
    private T? _viewModel;
    private Window? _window;

    public SingletonWindowManager(IWindowManager windowManager, IViewManager viewManager, Func<T> factory)
    {
        _windowManager = windowManager;
        _viewManager = viewManager;
        _factory = factory;
    }

    /// <summary>
    /// Created on first use, not with the manager, so that a view model depending on the manager's owner does not loop in
    /// the container. It is kept while its window is open; after the window closes the next use creates a new one.
    /// </summary>
    public T ViewModel => _viewModel ??= _factory();

    /// <summary>
    /// An open window is brought to the front instead of opening a second one.
    /// </summary>
    public void ShowWindow()
    {
        if (_window != null)
        {
            _window.BringWindowToFront(false);
            return;
        }
        PrepareWindow();
        _windowManager.ShowWindow(ViewModel);
    }

    /// <summary>
    /// Returns null without waiting when the dialog is already open.
    /// </summary>
    public bool? ShowDialog()
    {
        if (_window != null)
        {
            _window.BringWindowToFront(true);
            return null;
        }
        PrepareWindow();
        return _windowManager.ShowDialog(ViewModel);
    }

    /// <summary>
    /// Creates the view first, so the window is known while it is shown; the window manager reuses it.
    /// </summary>
    private void PrepareWindow()
    {
        var window = (Window)_viewManager.CreateAndBindViewForModelIfNecessary(ViewModel);
        window.Closed += (s, e) =>
        {
            _window = null;
            _viewModel = null;
        };
        _window = window;
    }
}
