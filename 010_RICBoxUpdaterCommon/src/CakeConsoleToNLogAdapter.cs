/*
 * Mirrors Cake's console output into NLog. Each call goes first to a wrapped CakeConsole, so the
 * screen output is unchanged. Normal writes are then logged at Info and error writes at Error,
 * through a logger named "Cake". Color handling is passed straight through to the wrapped console.
 */
using Cake.Core;
using Cake.Core.Composition;
using System;
using System.Diagnostics.CodeAnalysis;
using Logger = NLog.Logger;
using LogManager = NLog.LogManager;

namespace RICBox.Updater.Common;

[ExcludeFromCodeCoverage]
public class CakeConsoleToNLogAdapter : IConsole
{
    private readonly CakeConsole _console;
    private static readonly Logger Logger = LogManager.GetLogger("Cake");

    public ConsoleColor ForegroundColor
    {
        get => _console.ForegroundColor;
        set => _console.ForegroundColor = value;
    }

    public ConsoleColor BackgroundColor
    {
        get => _console.BackgroundColor;
        set => _console.BackgroundColor = value;
    }

    /// <summary>
    /// Callers are always told ANSI codes are unsupported, whatever the wrapped console can do.
    /// </summary>
    public bool SupportAnsiEscapeCodes => false;

    public CakeConsoleToNLogAdapter(ICakeEnvironment environment)
    {
        ArgumentNullException.ThrowIfNull(environment, nameof(environment));

        _console = new CakeConsole(environment);
    }

    public void Write(string format, params object[] arg)
    {
        _console.Write(format, arg);
        // Only the log copy is trimmed, since the console already got the original text. A format
        // such as "\n" or " - " trims to length 0 or 1 and is kept out of the log.
        format = format.Trim();
        if (format.Length > 1)
        {
            Logger.Info(format, arg);
        }
    }

    public void WriteLine(string format, params object[] arg)
    {
        _console.WriteLine(format, arg);
        format = format.Trim();
        if (format.Length > 1)
        {
            Logger.Info(format, arg);
        }
    }

    public void WriteError(string format, params object[] arg)
    {
        _console.WriteError(format, arg);
        format = format.Trim();
        if (format.Length > 1)
        {
            Logger.Error(format, arg);
        }
    }

    public void WriteErrorLine(string format, params object[] arg)
    {
        _console.WriteErrorLine(format, arg);
        format = format.Trim();
        if (format.Length > 1)
        {
            Logger.Error(format, arg);
        }
    }

    public void ResetColor()
    {
        _console.ResetColor();
    }
}
