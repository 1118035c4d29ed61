/*
 * Drives a Python status monitor from a background thread that calls poll every Interval and
 * raises NewFrame with each StatusFrame. Callers can also poll once, list the monitored fields,
 * and add or remove fields. Start and Stop share the cancellation source and the thread, and
 * OnDispose stops the loop. FakeStatusMonitor fills the same interface with no behaviour.
 */
using Newtonsoft.Json;
using NLog;
using Python.Runtime;
using JaldeVia.Core.Python;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace RICBox.Core
{
  public class StatusMonitor : PythonObjectContainer, IStatusMonitor
  {
    public TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(1000);
    public bool IsRunning { get; private set; }
    /// <summary>
    /// Read from Python on every access rather than cached, so the list follows later AddField and
    /// RemoveField calls.
    /// </summary>
    public IReadOnlyList<string> Fields
    {
      get
      {
        return Invoke(() =>
        {
          var list = new List<string>();
          using var pyUdfs = PythonObject.GetAttr("user_defined_fields");
          foreach (PyObject udf in pyUdfs)
          {
            list.Add(udf.GetAttrAsTAndDispose<string>("canonical_name"));
          }
          return list;
        });
      }
    }

    /// <summary>
    /// The wrapped object is the product's status_monitor attribute, assigned after the
    /// parameterless base constructor runs.
    /// </summary>
    public StatusMonitor(PyObject product) : base()
    {
      Invoke(() => 
      {
        PythonObject = product.GetAttr("status_monitor");
      });
    }

    protected override void OnDispose()
    {
      base.OnDispose();
      Stop();
    }

    public event EventHandler<StatusFrame>? NewFrame;

    public void Start()
    {
      if (IsRunning)
      {
        return;
      }

      // A source left over from an earlier run is disposed before a new one is made for this
      // thread.
      _cts?.Dispose();
      _cts = new CancellationTokenSource();

      _pollingThread = new Thread(Poll);
      _pollingThread.IsBackground = true;
      _pollingThread.Start();

      IsRunning = true;
    }

    public void Start(int intervalSeconds)
    {
      Interval = TimeSpan.FromSeconds(intervalSeconds);
      Start();
    }

    /// <summary>
    /// One poll on the calling thread, whether or not the monitor runs.
    /// </summary>
    public void PollNow()
    {
      var frame = Invoke(() =>
      {
        using var pollResponse = PythonObject.InvokeMethod("poll");
        return StatusFrame.FromPython(pollResponse);
      });
      NewFrame?.Invoke(this, frame);
    }

    public void Stop()
    {
      if (!IsRunning)
      {
        return;
      }

      _cts?.Cancel();
      // Join waits for the current poll and any NewFrame handlers to finish before the source is
      // disposed.
      _pollingThread?.Join();
      _cts?.Dispose();
      IsRunning = false;
    }

    public void AddField(string canonicalName)
    {
      Invoke(() =>
      {
        PythonObject.InvokeMethodAndDispose("add_field", canonicalName.ToPython());
      });
    }

    public void RemoveField(string canonicalName)
    {
      Invoke(() =>
      {
        PythonObject.InvokeMethodAndDispose("remove_field", canonicalName.ToPython());
      });
    }

    private void Poll()
    {
      // The semaphore starts at zero and is never released, so Wait works as a sleep that
      // cancellation ends early with OperationCanceledException.
      using var locker = new SemaphoreSlim(0, 1);
      var timer = Stopwatch.StartNew();
      try
      {
        while (!_cts!.IsCancellationRequested)
        {
          timer.Restart();
          var frame = Invoke(() =>
          {
            using var pollResponse = PythonObject.InvokeMethod("poll");
            return StatusFrame.FromPython(pollResponse);
          });

          NewFrame?.Invoke(this, frame);

          timer.Stop();
          // Interval counts from the start of each poll. With 1000 ms and a poll plus handlers
          // taking 300 ms, the loop waits 700 ms; if they take 1200 ms, it polls again at once.
          var timeToSleep = Interval - timer.Elapsed;
          if (timeToSleep > TimeSpan.Zero)
          {
            locker.Wait(timeToSleep, _cts!.Token);
          }
        }
      }
      catch (OperationCanceledException)
      {
        // do nothing
      }
      catch (Exception ex)
      {
        // Any other error is logged at debug level and ends the polling loop.
        _log.Debug(ex, $"Error polling the status monitor: {ex.Message}");
      }
    }
    private CancellationTokenSource? _cts;
    private Thread? _pollingThread;
    private static readonly ILogger _log = LogManager.GetCurrentClassLogger();
  }


  /// <summary>
  /// Does nothing: NewFrame is never raised, IsRunning is false, Interval starts at zero and Fields
  /// is null.
  /// </summary>
  public class FakeStatusMonitor : IStatusMonitor
  {
    public event EventHandler<StatusFrame>? NewFrame;

    public void Start() { }
    public void Start(int intervalSeconds) { }
    public void PollNow() { }
    public void Stop() { }
    public void AddField(string canonicalName) { }
    public void RemoveField(string canonicalName) { }
    public bool IsRunning { get; }
    public TimeSpan Interval { get; set; }
    public IReadOnlyList<string> Fields { get; }
  }
}
