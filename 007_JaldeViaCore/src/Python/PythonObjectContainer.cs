/*
 * Base for wrappers around a Python object that route work through PyEnvironment.Current, so each
 * callback runs with the interpreter lock held; disposal also happens inside that lock.
 */
using Python.Runtime;
using System.Diagnostics;
using System.Dynamic;

namespace JaldeVia.Core.Python;

public abstract class PythonObjectContainer : DynamicObject, IDisposable
{
    protected PythonObjectContainer(PyObject pythonObject)
    {
        PythonObject = pythonObject;
    }

    protected PythonObjectContainer() { }

    public PyObject? PythonObject { get; protected set; }
    protected static IPyEnvironment Env => PyEnvironment.Current;

    [DebuggerStepThrough]
    public void Invoke(Action action)
        => Env.Invoke(_ => action());

    [DebuggerStepThrough]
    public Task InvokeAsync(Action action)
        => Env.InvokeAsync(_ => action());

    [DebuggerStepThrough]
    public T Invoke<T>(Func<T> func)
        => Env.Invoke(_ => func());

    [DebuggerStepThrough]
    public Task<T> InvokeAsync<T>(Func<Task<T>> func)
        => Env.InvokeAsync(_ => func());

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        // Subclass cleanup in OnDispose runs before the wrapped object is released, both in one
        // locked call, so overrides can still use PythonObject.
        Env.Invoke(_ =>
        {
            OnDispose();
            this.PythonObject?.Dispose();
        });
    }

    protected virtual void OnDispose()
    { }
}
