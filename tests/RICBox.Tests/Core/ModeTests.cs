/*
 * Mode.IsInternal is checked against the arguments that Mode.Environment returns: " --INTERNAL "
 * with spaces and in upper case counts, while "--internal=1" and a missing flag do not.
 */
using JaldeVia.Core;
using RICBox.Core;
using Xunit;

namespace RICBox.Tests.Core;

// Mode is process-wide and a product reads it when it is built, so this runs apart from the Python tests.
[Collection("Python")]
public class ModeTests
{
    [Theory]
    [InlineData(true, "ricbox", " --INTERNAL ")]
    [InlineData(false, "ricbox", "--internal=1")]
    [InlineData(false, "ricbox")]
    public void InternalModeFollowsTheCommandLine(bool expected, params string[] args)
    {
        // The finally block puts null back even when the assertion fails, so no later test reads
        // this command line.
        Mode.Environment = new CommandLine(args);
        try
        {
            Assert.Equal(expected, Mode.IsInternal);
        }
        finally
        {
            Mode.Environment = null!;
        }
    }

    /// <summary>
    /// Only GetCommandLineArgs answers; the other members throw, so a case fails if IsInternal
    /// reads anything else.
    /// </summary>
    class CommandLine(string[] args) : IEnvironment
    {
        public string[] GetCommandLineArgs() => args;
        public string GetFolderPath(System.Environment.SpecialFolder folder) => throw new NotSupportedException();
        public string? GetEnvironmentVariable(string variable, EnvironmentVariableTarget target) => throw new NotSupportedException();
        public void SetEnvironmentVariable(string variable, string? value) => throw new NotSupportedException();
    }
}
