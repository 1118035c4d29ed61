namespace JaldeVia.Core;

public record ShellCommandResult(int ExitCode, string Output, string Error);

/// <summary>
/// Runs a program with arguments and waits for it to exit.
/// </summary>
public interface IExecuteShellCommand
{
    /// <summary>
    /// Runs <paramref name="fileName"/>; a non-zero exit code is returned, not thrown.
    /// The run is cancelled after <paramref name="timeout"/> or when <paramref name="token"/> is cancelled.
    /// </summary>
    Task<ShellCommandResult> ExecuteAsync(string fileName, string? arguments = null, TimeSpan? timeout = null, CancellationToken token = default);
}
