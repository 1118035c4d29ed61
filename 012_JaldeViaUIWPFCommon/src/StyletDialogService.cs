/*
 * Maps the Core message-box calls onto WPF's MessageBox. ShowAlert, ShowError, ShowMessage and
 * ShowQuestion each call the full ShowMessage with fixed buttons and icon, and with None as both
 * default and cancel result. Cursor switches the application-wide wait cursor.
 */
using System.Windows;
using System.Windows.Input;
using JaldeVia.Core;
using MessageBoxButton = JaldeVia.Core.MessageBoxButton;
using MessageBoxImage = JaldeVia.Core.MessageBoxImage;
using MessageBoxResult = JaldeVia.Core.MessageBoxResult;

namespace JaldeVia.UI.WPF.Common;

/// <summary>
/// IMessageBoxService with WPF message boxes shown on the UI thread, owned by the active window.
/// </summary>
public class StyletDialogService : IMessageBoxService
{
    public void Cursor(bool busy)
    {
        // Mouse.OverrideCursor applies to the whole application. Setting it to null removes the
        // override, so elements show their own cursors again.
        Stylet.Execute.OnUIThread(() => Mouse.OverrideCursor = busy ? Cursors.Wait : null);
    }

    public void ShowAlert(string text, string caption) =>
        ShowMessage(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None, MessageBoxResult.None);

    public void ShowError(string text, string caption) =>
        ShowMessage(text, caption, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None, MessageBoxResult.None);

    public void ShowMessage(string text, string caption) =>
        ShowMessage(text, caption, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.None, MessageBoxResult.None);

    /// <summary>
    /// Only Yes gives true. No, and any other result, gives false.
    /// </summary>
    public bool ShowQuestion(string text, string caption) =>
        ShowMessage(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None, MessageBoxResult.None) == MessageBoxResult.Yes;

    /// <summary>
    /// Closing the box (Cancel, or no answer) gives <paramref name="cancelResult"/> when it is not None.
    /// </summary>
    public MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton buttons, MessageBoxImage icon,
        MessageBoxResult defaultResult, MessageBoxResult cancelResult)
    {
        var result = MessageBoxResult.None;
        Stylet.Execute.OnUIThreadSync(() =>
        {
            // The box is owned by the first active window. When no window is active, or there is
            // no Application, it is shown without an owner.
            var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            // The Core enums are converted by casting through int, so each Core value must have
            // the same number as its WPF counterpart. For example, WPF's YesNo is 4 and Yes is 6.
            var wpfButtons = (System.Windows.MessageBoxButton)(int)buttons;
            var wpfIcon = (System.Windows.MessageBoxImage)(int)icon;
            var wpfDefault = (System.Windows.MessageBoxResult)(int)defaultResult;
            result = (MessageBoxResult)(int)(owner != null
                ? System.Windows.MessageBox.Show(owner, text, caption, wpfButtons, wpfIcon, wpfDefault)
                : System.Windows.MessageBox.Show(text, caption, wpfButtons, wpfIcon, wpfDefault));
        });
        // For example, with OKCancel and cancelResult No, pressing Cancel gives No. With
        // cancelResult None, Cancel is returned as it is, and a None result also stays None.
        return result is MessageBoxResult.Cancel or MessageBoxResult.None && cancelResult != MessageBoxResult.None ? cancelResult : result;
    }
}
