namespace RICBox.Core;

/// <summary>
/// Interface used to noninvasively expose a command line interface to the underlying product. For example, a TCL instance.
/// </summary>
public interface ICliInterpreter
{
    /// <summary>
    /// Interprets a command and returns the result as a string.
    /// </summary>
    /// <param name="input">The command.</param>
    /// <returns>Result as a string.</returns>
    public string Interpret(string input);
}
