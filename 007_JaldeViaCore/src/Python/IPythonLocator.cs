namespace JaldeVia.Core.Python;

/// <summary>
/// Represents an object capable of performing a process of locating Python installations.
/// </summary>
public interface IPythonLocator
{
    /// <summary>
    /// Enumerates all Python installations supported by the current instance.
    /// </summary>
    /// <returns>
    /// A <see cref="IEnumerable{T}"/> of type <see cref="PythonInstallation"/>
    /// representing all found installations.
    /// </returns>
    IEnumerable<PythonInstallation> EnumerateInstallations();
}
