/*
 * Implements IExecuteShellCommand with CliWrap, buffering standard output and standard error into
 * the returned result.
 */
using CliWrap;
using CliWrap.Buffered;

namespace JaldeVia.Core;

public class ShellCommandExecutor : IExecuteShellCommand
{
    public async Task<ShellCommandResult> ExecuteAsync(string fileName, string? arguments = null, TimeSpan? timeout = null, CancellationToken token = default)
    {
        // Linking to the caller's token means either that token or the timeout stops the run; with
        // no timeout, only the token can.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
        if (timeout is not null)
            cts.CancelAfter(timeout.Value);

        // Validation is turned off, so a non-zero exit code comes back in the result instead of as
        // an exception.
        var result = await Cli.Wrap(fileName)
            .WithArguments(arguments ?? string.Empty)
            .WithValidation(CommandResultValidation.None)
            .ExecuteBufferedAsync(cts.Token);

        return new ShellCommandResult(result.ExitCode, result.StandardOutput, result.StandardError);
    }
}
