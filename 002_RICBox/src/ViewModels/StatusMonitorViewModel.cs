/*
 * Shows live status from the product's status monitor as titled frames of name/value pairs. It
 * lets the user start or stop polling, poll once, and add or remove user-defined fields, each
 * checked against the product's data field names. Context must be set before activation.
 * Activation subscribes to the aggregator and hooks NewFrame, and deactivation unhooks it and
 * stops the monitor. Each incoming frame is merged into Frames on the UI thread: titles already
 * present are updated in place, new titles are added and missing ones are removed. When the plugin
 * for this context unloads, the screen requests its own close.
 */
namespace RICBox.ViewModels;

using JaldeVia.Core;
using JaldeVia.Core.Collections;
using JaldeVia.Core.Events;
using JaldeVia.Core.Plugins;
using JaldeVia.Core.Plugins.Events;
using RICBox.Core;
using RICBox.Core.Events;
using RICBox.UI.WPF.Core.Plugins;
using Stylet;
using Execute = Stylet.Execute;

public class StatusMonitorViewModel : Screen,
    IRequireProductContext,
    IHandleEvent<PluginUnloading<ProductPluginContext, IProductPlugin>>
{
    private readonly IEventAgg _eventAggregator;
    private readonly IMessageBoxService _messageBox;

    private bool _isRunning;
    private string _userCanonicalName;
    /// <summary>
    /// This is the frame title that marks user-defined fields; items under it become
    /// UserDefinedNameValuePair. It is compared case-sensitively here and in
    /// RemoveUserDefinedDataField, while frame matching in HandleNewFrame ignores case.
    /// </summary>
    private readonly string _userDefinedTitle = "User Defined";
    private string _toggleButtonText = "Start";
    /// <summary>
    /// This is the value passed to StatusMonitor.Start; it starts at 5 and the view can change it.
    /// </summary>
    private int _interval = 5;
    /// <summary>
    /// It is filled from the product's DataFieldMap keys on first activation and used to validate
    /// names in AddUserDefinedDataField and RemoveUserDefinedDataField with exact string matching.
    /// </summary>
    public HashSet<string> DataFieldCanonicalNames { get; } = [];
    public JaldeVia.Core.Collections.BindableCollection<Frame> Frames { get; } = [];

    public StatusMonitorViewModel(IEventAgg eventAggregator, IMessageBoxService messageBox)
    {
        _eventAggregator = eventAggregator;
        _messageBox = messageBox;
    }

    protected override void OnInitialActivate()
    {
        base.OnInitialActivate();

        // This reads Context.Product, so Context must already be set when the screen is first
        // activated.
        foreach (string field in Context.Product.DataFieldMap.Keys)
        {
            DataFieldCanonicalNames.Add(field);
        }
    }

    protected override void OnActivate()
    {
        base.OnActivate();


        if (this.Context == null)
        {
            throw new InvalidOperationException($"This view model requires product context but it is null");
        }
        _eventAggregator.Subscribe(this);
        // A product may have no status monitor. In that case no frames arrive, and Start, Stop and
        // PollNow call nothing on it.
        if (StatusMonitor != null)
        {
            StatusMonitor.NewFrame += StatusMonitor_NewFrame;
        }
    }

    protected override void OnDeactivate()
    {
        base.OnDeactivate();
        _eventAggregator.Unsubscribe(this);
        if (StatusMonitor != null)
        {
            StatusMonitor.NewFrame -= StatusMonitor_NewFrame;
            // Stopping here keeps the monitor from polling while the screen is not active, and
            // resets the button text to "Start".
            Stop();
        }
    }

    private void StatusMonitor_NewFrame(object? sender, StatusFrame e)
    {
        // The merge changes collections bound to the view, so it is marshalled to the UI thread.
        Execute.OnUIThread(() =>
        {
            HandleNewFrame(e);
        });
    }

    /// <summary>
    /// Merges one snapshot into Frames by title, ignoring case. For example, if Frames holds "A"
    /// and "B" and the snapshot has "a" and "C", then "A" keeps its object but takes a's items, "B"
    /// is removed, and "C" is appended after the removal.
    /// </summary>
    internal void HandleNewFrame(StatusFrame frame)
    {
        List<Frame> addedFrames = [];
        foreach (var (title, items) in frame.Frames)
        {
            // Titles match ignoring case here and in the removal step below.
            var existingFrame = Frames.FirstOrDefault(x => x.Title.Equals(title, StringComparison.OrdinalIgnoreCase));
            // Items under the user-defined title get the subclass, and all others get the plain
            // pair type, so user-defined fields can be told apart by type.
            IEnumerable<Frame.NameValuePair> convertedItems = items.Select(x =>
            {
                if (title == _userDefinedTitle)
                {
                    return new Frame.UserDefinedNameValuePair(x.Name, x.Value);
                }
                else
                {
                    return new Frame.NameValuePair(x.Name, x.Value);
                }
            });

            // If no existing frame exists, add it, otherwise, update it
            if (existingFrame is null)
            {
                Frame newFrame = new(title, convertedItems);
                addedFrames.Add(newFrame);
            }
            else
            {
                // First update any fields that match
                foreach (var pair in convertedItems)
                {
                    var match = existingFrame.Items.FirstOrDefault(x => x.Name.Equals(pair.Name, StringComparison.Ordinal));
                    if (match is not null)
                    {
                        match.Value = pair.Value;
                    }
                }

                // Now create a new list of data fields
                existingFrame.Items.Clear();
                existingFrame.Items.AddRange(convertedItems);
            }
        }

        // Deal with removing frames that no longer exist
        HashSet<string> newTitles = new(frame.Frames.Keys, StringComparer.OrdinalIgnoreCase);
        // The frames to remove are copied into a list first, because Frames itself changes during
        // RemoveRange.
        List<Frame> removedFrames = [.. Frames.Where(x => !newTitles.Contains(x.Title))];
        if (removedFrames.Count > 0)
        {
            Frames.RemoveRange(removedFrames);
        }
        // New frames are appended after the removals, so they always land at the end of the list.
        if (addedFrames.Count > 0)
        {
            Frames.AddRange(addedFrames);
        }
    }

    private IStatusMonitor? StatusMonitor => this.Context.Product.StatusMonitor;

    private void Start()
    {
        // The button text becomes "Stop" unconditionally, but IsRunning is read back from the
        // monitor, so it stays false when there is no monitor or it did not start.
        StatusMonitor?.Start(this.Interval);
        ToggleButtonText = "Stop";
        IsRunning = StatusMonitor?.IsRunning ?? false;
    }

    private void Stop()
    {
        StatusMonitor?.Stop();
        ToggleButtonText = "Start";
        IsRunning = StatusMonitor?.IsRunning ?? false;
    }

    /// <inheritdoc/>
    public void Handle(PluginUnloading<ProductPluginContext, IProductPlugin> e)
    {
        if (this.Context == e.Context)
        {
            // Only the screen whose context matches the unloading plugin closes; the close request
            // is queued on the UI thread.
            Execute.OnUIThreadAsync(() => RequestClose());
        }
    }

    public void Toggle()
    {
        // Toggle status monitor
        if (IsRunning)
        {
            Stop();
        } 
        else
        {
            Start();
        }
    }

    public void PollNow() => StatusMonitor?.PollNow();

    public ProductPluginContext Context { get; set; } = default!;

    public bool IsRunning
    {
        get => _isRunning;
        private set => SetAndNotify(ref _isRunning, value);
    }

    public string ToggleButtonText
    {
        get => _toggleButtonText;
        private set => SetAndNotify(ref _toggleButtonText, value);
    }

    public string UserCanonicalName
    {
        get => _userCanonicalName;
        set => SetAndNotify(ref _userCanonicalName, value);
    }

    public int Interval
    {
        get => _interval;
        set => SetAndNotify(ref _interval, value);
    }

    public void AddUserDefinedDataField(string canonicalName)
    {
        // Unknown names show an error and leave the input as it is; on success the input box is
        // cleared.
        if (DataFieldCanonicalNames.Contains(canonicalName))
        {
            StatusMonitor?.AddField(canonicalName);
            UserCanonicalName = string.Empty;
        }
        else
        {
            _messageBox.ShowError($"{canonicalName} not found in this product", "Canonical Name Not Found");
        }
    }

    public void RemoveUserDefinedDataField(string canonicalName)
    {
        if (DataFieldCanonicalNames.Contains(canonicalName))
        {
            StatusMonitor?.RemoveField(canonicalName);
            // While stopped, no new frame will replace the user-defined items, so the removed
            // field's pair is taken out of that frame here. While running, the next frame drops
            // it.
            if (!IsRunning)
            {
                Frame? userDefinedFrame = Frames.FirstOrDefault(x => x.Title == _userDefinedTitle);
                if (userDefinedFrame is not null)
                {
                    Frame.NameValuePair? match = userDefinedFrame.Items.FirstOrDefault(x => x.Name == canonicalName);
                    if (match is not null)
                    {
                        userDefinedFrame.Items.Remove(match);
                    }
                }
            }
        }
        else
        {
            _messageBox.ShowError($"{canonicalName} not found in this product", "Canonical Name Not Found");
        }
    }

    /// <summary>
    /// A titled group of pairs. HandleNewFrame keeps the same Frame object for a title and replaces
    /// its Items, and the Title never changes.
    /// </summary>
    public class Frame : PropertyChangedBase
    {
        public Frame(string title, IEnumerable<NameValuePair> items)
        {
            Title = title;
            Items.AddRange(items);
        }

        public string Title { get; }

        public Stylet.BindableCollection<NameValuePair> Items { get; } = [];

        public class NameValuePair : PropertyChangedBase
        {
            private string _name;
            private string _value;

            public NameValuePair()
            {
            }

            public NameValuePair(string name, string value)
            {
                Name = name;
                Value = value;
            }

            public string Name
            {
                get => _name;
                set => SetAndNotify(ref _name, value);
            }

            public string Value
            {
                get => _value;
                set => SetAndNotify(ref _value, value);
            }
        }

        /// <summary>
        /// Adds no members; the type alone marks a pair as user-defined.
        /// </summary>
        public class UserDefinedNameValuePair : NameValuePair
        {
            public UserDefinedNameValuePair(string name, string value)
                : base(name, value)
            {
            }
        }
    }
}
