/*
 * Forwards each IEnvironment member unchanged to the same-named System.Environment method, so code
 * depending on IEnvironment reaches the real folders, environment variables and command-line
 * arguments.
 */
namespace JaldeVia.Core;

/// <summary>
/// <see cref="IEnvironment"/> over <see cref="System.Environment"/>.
/// </summary>
public class Environment : IEnvironment
{
    public string GetFolderPath(System.Environment.SpecialFolder folder) => System.Environment.GetFolderPath(folder);

    public string? GetEnvironmentVariable(string variable, EnvironmentVariableTarget target = EnvironmentVariableTarget.Process) =>
        System.Environment.GetEnvironmentVariable(variable, target);

    /// <summary>
    /// With no target argument, System.Environment sets the variable for the current process only.
    /// </summary>
    public void SetEnvironmentVariable(string variable, string? value) => System.Environment.SetEnvironmentVariable(variable, value);

    public string[] GetCommandLineArgs() => System.Environment.GetCommandLineArgs();
}
