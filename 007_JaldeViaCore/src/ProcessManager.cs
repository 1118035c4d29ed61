/*
 * Wraps the static System.Diagnostics.Process calls behind IProcessManager so they can be
 * replaced; lookups by name use Process.GetProcessesByName.
 */
using System.Diagnostics;

namespace JaldeVia.Core;

/// <summary>
/// Finds, starts and ends processes by name.
/// </summary>
public interface IProcessManager
{
    bool IsRunning(string processName);

    void Kill(string processName);

    Process? Start(ProcessStartInfo startInfo);
}

public class ProcessManager : IProcessManager
{
    public bool IsRunning(string processName) => Process.GetProcessesByName(processName).Length > 0;

    public void Kill(string processName)
    {
        // Kills every process found under that name; when none is found, nothing happens.
        foreach (var process in Process.GetProcessesByName(processName))
            process.Kill();
    }

    public Process? Start(ProcessStartInfo startInfo) => Process.Start(startInfo);
}
