using Python.Runtime;
using JaldeVia.Core.Plugins;

namespace JaldeVia.Core.Python;

public interface IPyEnvironment
{
    /// <summary>
    /// Creates a virtual environment for the named plugin, reporting progress and honouring
    /// cancellation.
    /// </summary>
    void CreateRICBoxVirtualEnvironment(
        string pluginName,
        IProgress<PluginProgress>? progress = null,
        CancellationToken token = default);

    /// <summary>
    /// Installs the named Python package from a plugin contents directory into the environment.
    /// </summary>
    void InstallRICBoxPlugin(
        string pluginContentsDirectory,
        string pythonPackageName,
        IProgress<PluginProgress>? progress = null,
        CancellationToken token = default);

    /// <summary>
    /// Creates a scope in which Python code can execute synchronously.
    /// If a scope is present, this method does nothing.
    /// </summary>
    void CreateScope();
    /// <summary>
    /// Shuts down and disposes of the scope containing the Python code.
    /// If there is no scope present (<see cref="IsPythonRunning"/> is false),
    /// this method has no effect. If Python has not been initialized by <see cref="PythonEngine.Initialize()"/>,
    /// no scope could be present.
    /// </summary>
    void ResetScope();
    /// <summary>
    /// Shuts down and disposes of the scope containing the Python code.
    /// If Python has not been initialized by <see cref="PythonEngine.Initialize()"/>,
    /// no scope will be present and so this method will have no effect.
    /// </summary>
    void ShutdownPython();

    /// <summary>
    /// Invokes the given delegate within the Python environment (with the Global Interpreter Lock).
    /// </summary>
    /// <param name="action">steps to execute within Python environment</param>
    void Invoke(Action<PyModule> action);
    /// <summary>
    /// Invokes the given delegate within the Python environment (with the Global Interpreter Lock)
    /// and converts the output (if any) to the specified type.
    /// </summary>
    /// <typeparam name="T">return type</typeparam>
    /// <param name="func">steps to execute within Python environment</param>
    /// <returns>output of <paramref name="func"/>convertd to type <typeparamref name="T"/></returns>
    T Invoke<T>(Func<PyModule, T> func);

    /// <summary>
    /// Asynchronously invokes the given delegate within the Python environment (with the Global Interpreter Lock).
    /// </summary>
    /// <param name="action">steps to execute within Python environment</param>
    Task InvokeAsync(Action<PyModule> action);
    /// <summary>
    /// Asynchronously invokes the given delegate within the Python environment (with the Global Interpreter Lock)
    /// and converts the output (if any) to the specified type.
    /// </summary>
    /// <typeparam name="T">return type</typeparam>
    /// <param name="func">steps to execute within Python environment</param>
    /// <returns>output of <paramref name="func"/>convertd to type <typeparamref name="T"/></returns>
    Task<T> InvokeAsync<T>(Func<PyModule, T> func);
    /// <summary>
    /// Asynchronously invokes the given delegate within the Python environment (with the Global Interpreter Lock)
    /// and converts the output (if any) to the specified type.
    /// </summary>
    /// <typeparam name="T">return type</typeparam>
    /// <param name="func">steps to execute within Python environment</param>
    /// <returns>output of <paramref name="func"/>convertd to type <typeparamref name="T"/></returns>
    Task<T> InvokeAsync<T>(Func<PyModule, Task<T>> func);

    /// <summary>
    /// Whether or not Python is running within this Python scope.
    /// </summary>
    bool IsPythonRunning { get; }

    /// <summary>
    /// Directory under which plugin virtual environments are created.
    /// </summary>
    string VirtualEnvironmentsPath { get; set; }
}
