// Stand-in for AsyncAwaitBestPractices.MVVM's IAsyncCommand<T> / AsyncCommand<T>: a command that runs an async method with its parameter.
using System.Windows.Input;

namespace AsyncAwaitBestPractices.MVVM;

public interface IAsyncCommand<in T> : ICommand
{
    Task ExecuteAsync(T? parameter);
}

public class AsyncCommand<T> : IAsyncCommand<T>
{
    private readonly Func<T?, Task> _execute;

    public AsyncCommand(Func<T?, Task> execute)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
    }

    // Always executable, so the state never changes.
    public event EventHandler? CanExecuteChanged
    {
        add { }
        remove { }
    }

    public bool CanExecute(object? parameter) => true;

    public Task ExecuteAsync(T? parameter) => _execute(parameter);

    /// <summary>
    /// A parameter that is not a <typeparamref name="T"/> is passed as default.
    /// </summary>
    public void Execute(object? parameter) => ExecuteAsync(parameter is T value ? value : default).SafeFireAndForget();
}
