// Stand-in for Stylet's IWindowManager / WindowManager: shows a view model's view as a window, with its title bound to
// DisplayName, an owner, and the screen's lifecycle tied to the window.
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;

namespace Stylet;

public interface IWindowManager
{
    void ShowWindow(object viewModel, IViewAware? ownerViewModel = null);

    bool? ShowDialog(object viewModel, IViewAware? ownerViewModel = null);
}

public class WindowManager : IWindowManager
{
    private readonly IViewManager _viewManager;

    public WindowManager(IViewManager viewManager)
    {
        _viewManager = viewManager;
    }

    public void ShowWindow(object viewModel, IViewAware? ownerViewModel = null)
    {
        CreateWindow(viewModel, false, ownerViewModel).Show();
    }

    public bool? ShowDialog(object viewModel, IViewAware? ownerViewModel = null)
    {
        return CreateWindow(viewModel, true, ownerViewModel).ShowDialog();
    }

    /// <summary>
    /// The owner is the owner view model's window; a dialog without one is owned by the active window.
    /// </summary>
    protected virtual Window CreateWindow(object viewModel, bool isDialog, IViewAware? ownerViewModel)
    {
        if (_viewManager.CreateAndBindViewForModelIfNecessary(viewModel) is not Window window)
            throw new InvalidOperationException($"The view of {viewModel.GetType().Name} must be a Window to be shown as one");

        if (viewModel is IHaveDisplayName && window.ReadLocalValue(Window.TitleProperty) == DependencyProperty.UnsetValue)
            window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)));

        var owner = ownerViewModel?.View is { } ownerView
            ? ownerView as Window ?? Window.GetWindow(ownerView)
            : isDialog ? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) : null;
        if (owner != null && !ReferenceEquals(owner, window) && new WindowInteropHelper(owner).Handle != IntPtr.Zero)
            window.Owner = owner;

        if (viewModel is IScreen screen)
            _ = new WindowConductor(window, screen, isDialog);
        return window;
    }

    /// <summary>
    /// Activates the screen when its window opens or is restored, deactivates it when minimized, asks CanCloseAsync
    /// before the window closes and closes the screen after it has.
    /// </summary>
    private sealed class WindowConductor
    {
        private readonly Window _window;
        private readonly IScreen _screen;
        private readonly bool _isDialog;
        private bool _closeConfirmed;
        private bool? _dialogResult;

        public WindowConductor(Window window, IScreen screen, bool isDialog)
        {
            _window = window;
            _screen = screen;
            _isDialog = isDialog;

            screen.Activate();
            window.StateChanged += WindowStateChanged;
            window.Closing += WindowClosing;
            window.Closed += WindowClosed;
            if (screen is Screen s)
                s.CloseRequested += CloseRequested;
        }

        private void WindowStateChanged(object? sender, EventArgs e)
        {
            if (_window.WindowState == WindowState.Minimized)
                _screen.Deactivate();
            else
                _screen.Activate();
        }

        private async void WindowClosing(object? sender, CancelEventArgs e)
        {
            if (_closeConfirmed || e.Cancel)
                return;
            var canClose = _screen.CanCloseAsync();
            if (canClose.IsCompleted)
            {
                e.Cancel = !canClose.Result;
                return;
            }
            // Ask again once the screen has answered.
            e.Cancel = true;
            if (await canClose)
            {
                _closeConfirmed = true;
                Close();
            }
        }

        private void WindowClosed(object? sender, EventArgs e)
        {
            _window.StateChanged -= WindowStateChanged;
            _window.Closing -= WindowClosing;
            _window.Closed -= WindowClosed;
            if (_screen is Screen s)
                s.CloseRequested -= CloseRequested;
            _screen.Close();
        }

        private void CloseRequested(object? sender, bool? dialogResult)
        {
            _dialogResult = dialogResult;
            Close();
        }

        private void Close()
        {
            if (_isDialog && _dialogResult != null)
                _window.DialogResult = _dialogResult;
            else
                _window.Close();
        }
    }
}
