using System.Windows;

namespace JaldeVia.UI.WPF.Common.Extensions;

public static class WindowExtensions
{
    /// <summary>
    /// Restores and activates an open window; a hidden one is shown again, as a dialog when <paramref name="modal"/>.
    /// </summary>
    public static void BringWindowToFront(this Window window, bool modal)
    {
        if (!window.IsVisible)
        {
            if (modal)
                window.ShowDialog();
            else
                window.Show();
            return;
        }

        if (window.WindowState == WindowState.Minimized)
            window.WindowState = WindowState.Normal;
        window.Activate();
        // Toggling Topmost raises the window above others without pinning it there.
        window.Topmost = true;
        window.Topmost = false;
        window.Focus();
    }
}
