namespace JaldeVia.Core.Python;

/// <summary>
/// Plugin start arguments that take the Python virtual environment path chosen by the plugin manager.
/// </summary>
public interface IHavePyenvPath
{
    string? PyenvPath { get; set; }
}
