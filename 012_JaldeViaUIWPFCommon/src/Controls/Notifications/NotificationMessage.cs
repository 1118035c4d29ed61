/*
 * Builds a notification card in code: a DockPanel with the accent strip on the left and a stack of
 * badge, header, message and buttons filling the rest. Callbacks registered through WhenQueued run
 * when a manager queues the message. AnimateOut takes a callback that runs once the fade-out ends,
 * or at once when Animates is off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace JaldeVia.UI.WPF.Common.Controls.Notifications;

/// <summary>
/// One notification: an accent strip, a badge, a header, the message text and its buttons.
/// </summary>
public class NotificationMessage : Border
{
    private readonly Border _accent = new() { Width = 4 };
    private readonly TextBlock _badge = new() { FontSize = 10, Opacity = 0.8 };
    private readonly TextBlock _header = new() { FontWeight = FontWeights.Bold };
    private readonly TextBlock _message = new() { TextWrapping = TextWrapping.Wrap };
    private readonly StackPanel _buttons = new() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
    /// <summary>
    /// Actions added by WhenQueued, run in insertion order by OnQueued; they are kept after
    /// running, so queueing the message again runs them again.
    /// </summary>
    private readonly List<Action<NotificationMessageManager>> _onQueued = [];

    public NotificationMessage()
    {
        Background = Brushes.DimGray;
        TextElement.SetForeground(this, Brushes.White);
        Margin = new Thickness(4);
        MinWidth = 300;
        var text = new StackPanel { Margin = new Thickness(8) };
        foreach (var element in new UIElement[] { _badge, _header, _message, _buttons })
            text.Children.Add(element);
        var layout = new DockPanel();
        // The accent is added first and docked left, so the text stack, as the last child, fills
        // the remaining width.
        DockPanel.SetDock(_accent, Dock.Left);
        layout.Children.Add(_accent);
        layout.Children.Add(text);
        Child = layout;

        Loaded += (s, e) =>
        {
            // Fades from transparent to opaque over AnimationInDuration; both durations are
            // TimeSpan.Zero unless they are set.
            if (Animates)
                BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, AnimationInDuration));
        };
    }

    public Brush? Accent { get => _accent.Background; set => _accent.Background = value; }

    public string? Badge { get => _badge.Text; set => _badge.Text = value; }

    public string? Header { get => _header.Text; set => _header.Text = value; }

    public string? Message { get => _message.Text; set => _message.Text = value; }

    public bool Animates { get; set; }

    public TimeSpan AnimationInDuration { get; set; }

    public TimeSpan AnimationOutDuration { get; set; }

    public Button AddButton(string content, Action<Button> onClick)
    {
        var button = new Button { Content = content, Margin = new Thickness(4, 8, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
        // The handler passes the button itself, so the callback can change or disable it.
        button.Click += (s, e) => onClick(button);
        _buttons.Children.Add(button);
        return button;
    }

    /// <summary>
    /// Runs when the message is queued, with the manager that shows it.
    /// </summary>
    public void WhenQueued(Action<NotificationMessageManager> action) => _onQueued.Add(action);

    internal void OnQueued(NotificationMessageManager manager) => _onQueued.ForEach(action => action(manager));

    internal void AnimateOut(Action done)
    {
        if (!Animates)
        {
            done();
            return;
        }
        // Animates opacity from its current value to 0; done runs only from Completed, after the
        // fade has finished.
        var animation = new DoubleAnimation(0, AnimationOutDuration);
        animation.Completed += (s, e) => done();
        BeginAnimation(OpacityProperty, animation);
    }
}
