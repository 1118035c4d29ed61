namespace RICBox.Core;

using JaldeVia.Core;
using JaldeVia.Core.DeviceDriver;
using System;
using System.Collections.Generic;

/// <summary>
/// Polls the registered fields at a fixed interval and raises NewFrame for each polling iteration.
/// </summary>
public interface IStatusMonitor
{
    /// <summary>
    /// A live representation of fields added to the status page.
    /// </summary>
    IReadOnlyList<string> Fields { get; }

    /// <summary>
    /// Raised once per polling iteration with the latest frame.
    /// </summary>
    event EventHandler<StatusFrame>? NewFrame;

    /// <summary>
    /// Start the status monitor at the given interval.
    /// </summary>
    /// <param name="intervalSeconds">The interval, in seconds.</param>
    void Start(int intervalSeconds);

    /// <summary>
    /// Stop the status monitor.
    /// </summary>
    void Stop();

    /// <summary>
    /// Returns <see langword="true"/> if <see cref="Start(int)"/> has been called previously successfully and no subsequent <see cref="Stop()"/> call has been made, otherwise returns <see langword="false"/>.
    /// </summary>
    bool IsRunning { get; }

    /// <summary>
    /// Returns the current interval.
    /// </summary>
    TimeSpan Interval { get; }

    /// <summary>
    /// Execute a polling iteration immediately.
    /// </summary>
    void PollNow();

    /// <summary>
    /// Add a line to the status page that will update every polling iteration.
    /// </summary>
    void AddField(string canonicalName);

    /// <summary>
    /// Remove the specified line from the status page.
    /// </summary>
    void RemoveField(string canonicalName);
}
