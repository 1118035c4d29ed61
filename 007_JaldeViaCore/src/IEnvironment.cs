namespace JaldeVia.Core;

/// <summary>
/// The process environment (folders, variables, command line), behind an interface so it can be replaced.
/// </summary>
public interface IEnvironment
{
    string GetFolderPath(System.Environment.SpecialFolder folder);

    string? GetEnvironmentVariable(string variable, EnvironmentVariableTarget target = EnvironmentVariableTarget.Process);

    void SetEnvironmentVariable(string variable, string? value);

    string[] GetCommandLineArgs();
}
