using System.Diagnostics;

namespace JaldeVia.Core.Logging;

public class DebugEventArgs(bool isAttached) : EventArgs
{
    public bool IsAttached { get; } = isAttached;
}

/// <summary>
/// Raises <see cref="DebuggerChanged"/> when a debugger attaches to or detaches from the process (checked once a second).
/// </summary>
public class DebugWatcher
{
    private readonly Timer _timer;
    private bool _isAttached = Debugger.IsAttached;

    public DebugWatcher() => _timer = new Timer(_ => Check(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));

    public event EventHandler<DebugEventArgs>? DebuggerChanged;

    private void Check()
    {
        var isAttached = Debugger.IsAttached;
        if (isAttached == _isAttached)
            return;
        _isAttached = isAttached;
        DebuggerChanged?.Invoke(this, new DebugEventArgs(isAttached));
    }
}
