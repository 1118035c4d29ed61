/*
 * Acts as the application shell: it shows one screen at a time and turns events from the event
 * aggregator into window state. That state covers the title bar text with a trailing '*' dirty
 * marker, plugin-initialization progress text, queued notifications, recent-file storage, and
 * opening URIs through explorer.exe. Events reach it only after its first activation subscribes
 * it. Most handlers change bound properties through Execute.OnUIThread, so the view is updated on
 * the UI thread whatever thread published the event.
 */
namespace RICBox.ViewModels;

using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins.Events;
using JaldeVia.UI.Core;
using JaldeVia.UI.Core.Events;
using JaldeVia.UI.Core.Services;
using JaldeVia.UI.WPF.Common;
using JaldeVia.UI.WPF.Common.Controls.Notifications;
using JaldeVia.UI.WPF.Common.Events;
using RICBox.Core;
using RICBox.Core.Events;
using RICBox.Events;
using Stylet;
using Execute = Stylet.Execute;

public class RootViewModel : Conductor<IScreen>,
    INavigationControllerDelegate,
    IHandleEvent<OpenUri>,
    IHandleEvent<AddRecentFile>,
    IHandleEvent<PluginInitStarted>,
    IHandleEvent<PluginInitProgress>,
    IHandleEvent<PluginInitComplete>,
    IHandleEvent<SetTitleBar>,
    IHandleEvent<Notification>,
    IHandleEvent<DirtyFlagChanged>
{
    private readonly IEventAgg _eventAggregator;
    private readonly IExecuteShellCommand _shellExecutor;
    private readonly IRecentFilesService _recentFiles;
    private readonly INotificationMessageManager _notificationManager;

    private string _titleBarToolTipText = default!;
    private string _progressMessage = default!;
    private bool _showProgressScreen;

    public RootViewModel(IEventAgg eventAggregator, IExecuteShellCommand shellExecutor,
        IRecentFilesService recentFiles, INotificationMessageManager notificationManager)
    {
        _eventAggregator = eventAggregator;
        _shellExecutor = shellExecutor;
        _recentFiles = recentFiles;
        _notificationManager = notificationManager;

        // The title starts as the default text, "RICBox" or "RICBox (Internal)"; SetTitleBar and
        // DirtyFlagChanged later build on it.
        base.DisplayName = GetDefaultTitleBarText();
    }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();
        // Subscribing here rather than in the constructor means no events are handled before the
        // first activation; this class never unsubscribes.
        _eventAggregator.Subscribe(this);
    }

    public void ShowBusyOverlay() => ShowProgressScreen = true;

    public void HideBusyOverlay() => ShowProgressScreen = false;

    /// <inheritdoc/>
    public void NavigateTo(IScreen screen)
    {
        // The overlay is cleared only after the new screen is activated, so an overlay shown
        // before navigation stays up until the switch is done.
        ActivateItem(screen);
        HideBusyOverlay();
    }

    public INotificationMessageManager NotificationManager => _notificationManager;

    public string TitleBarToolTipText
    {
        get => _titleBarToolTipText;
        private set => SetAndNotify(ref _titleBarToolTipText, value);
    }

    public string ProgressMessage
    {
        get => _progressMessage;
        private set => SetAndNotify(ref _progressMessage, value);
    }

    public bool ShowProgressScreen
    {
        get => _showProgressScreen;
        private set => SetAndNotify(ref _showProgressScreen, value);
    }

    internal string GetDefaultTitleBarText()
    {
        string title = "RICBox";
        if (Mode.IsInternal)
        {
            title += " (Internal)";
        }
        return title;
    }

    /// <inheritdoc/>
    public async void Handle(OpenUri e)
    {
        // The URI's absolute form is passed as the single argument to explorer.exe. Because the
        // handler is async void, the publisher does not wait for the launch.
        await _shellExecutor.ExecuteAsync("explorer.exe", e.Uri.AbsoluteUri);
    }

    /// <inheritdoc/>
    public void Handle(AddRecentFile e)
    {
        _recentFiles.Add(e.Filename);
        // The store is written on every event, so each added file is persisted at once.
        _recentFiles.Store();
    }

    /// <inheritdoc/>
    public void Handle(PluginInitStarted e)
    {
        Execute.OnUIThread(() => ProgressMessage = "Initializing plugin");
    }

    /// <inheritdoc/>
    public void Handle(PluginInitProgress e)
    {
        Execute.OnUIThread(() => ProgressMessage = e.Message);
    }

    /// <inheritdoc/>
    public void Handle(PluginInitComplete e)
    {
        Execute.OnUIThread(() => ProgressMessage = "Loading, please wait...");
    }

    /// <summary>
    /// Handle a set title bar event.
    /// </summary>
    /// <param name="e">Event received.</param>
    public void Handle(SetTitleBar e)
    {
        Execute.OnUIThread(() =>
        {
            string title = GetDefaultTitleBarText();
            // The dirty marker is read before the title is replaced so that it survives the
            // rebuild: "Foo - RICBox*" with Text "Bar" becomes "Bar - RICBox*".
            bool isDirty = base.DisplayName.EndsWith('*');
            // Null, empty or whitespace text resets the title to the default text alone.
            if (string.IsNullOrWhiteSpace(e.Text))
            {
                base.DisplayName = title;
            }
            else
            {
                base.DisplayName = $"{e.Text} - {title}";
            }
            if (isDirty)
            {
                base.DisplayName += '*';
            }
            TitleBarToolTipText = e.ToolTip;
        });
    }

    /// <inheritdoc/>
    public void Handle(Notification e)
    {
        // A fresh message is created from the notification manager, shaped by the event's
        // Configure, and queued, all on the UI thread without waiting.
        Execute.OnUIThreadAsync(() => e.Configure(NotificationMessageBuilderExtensions.CreateMessage(NotificationManager))
            .Queue());
    }

    /// <inheritdoc/>
    public void Handle(DirtyFlagChanged e)
    {
        Execute.OnUIThread(() =>
        {
            if (e.IsDirty)
            {
                // This check keeps a second dirty report from adding a second '*'.
                if (!base.DisplayName.EndsWith(value: '*'))
                {
                    base.DisplayName += '*';
                }
            }
            else
            {
                if (base.DisplayName.EndsWith(value: '*'))
                {
                    // The range drops only the last character, so "Foo - RICBox*" becomes "Foo -
                    // RICBox".
                    base.DisplayName = base.DisplayName[..^1];
                }
            }
        });
    }
}
