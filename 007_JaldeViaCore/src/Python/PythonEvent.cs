/*
 * Subscribes a .NET handler to a Python event attribute and removes it on disposal. The
 * constructor binds the method named by the expression to the container, converts that delegate to
 * a Python object and adds it with __iadd__. Dispose removes that same object with __isub__, and
 * both steps run inside the container's Invoke.
 */
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using NLog;
using Python.Runtime;
using JaldeVia.Core.Extensions;
using static System.Linq.Expressions.Expression;

namespace JaldeVia.Core.Python;

public class PythonEvent<T> : IDisposable where T : PythonObjectContainer
{
    private readonly PythonObjectContainer _obj;

    private readonly string _pythonEventName;

    private readonly Delegate? _handler;

    /// <summary>
    /// When set, this supplies an object whose attribute named _pythonEventName is the event, in
    /// place of the container's own Python object.
    /// </summary>
    private readonly Func<PyObject>? _pythonEventFunc;

    /// <summary>
    /// Kept so Unhook passes __isub__ the same Python object that Hook passed to __iadd__.
    /// </summary>
    private PyObject? _callback;

    PythonEvent(PythonObjectContainer obj, string pythonEventName, Func<PyObject>? pythonEventFunc = null)
    {
        _obj = obj;
        _pythonEventName = pythonEventName;
        _pythonEventFunc = pythonEventFunc;
    }

    public PythonEvent(T obj, Expression<Action<T>> handlerExpression, string pythonEventName, Func<PyObject>? pythonEventFunc = null)
        : this(obj, pythonEventName, pythonEventFunc)
    {
        var method = handlerExpression.GetMethodInfo();
        _handler = method.CreateDelegate(_obj);
        Hook();
    }

    void Hook()
    {
        _obj.Invoke(() =>
        {
            _callback = _handler!.ToPython();
            using var evt = GetPythonEvent()!;
            evt.InvokeMethodAndDispose("__iadd__", _callback);
        });
    }
    
    void Unhook()
    {
        _obj.Invoke(() =>
        {
            using var evt = GetPythonEvent()!;
            evt.InvokeMethodAndDispose("__isub__", _callback!);
            _callback!.Dispose();
            _callback = null!;

        });
    }

    PyObject? GetPythonEvent()
    {
        PyObject? evt;

        if (_pythonEventFunc is not null)
        {
            // The supplying object is disposed once the attribute is read, while the event object
            // itself goes to the caller.
            using var module = _pythonEventFunc();
            evt = module.GetAttr(_pythonEventName);
        }
        else
            return _obj.PythonObject.GetAttr(_pythonEventName);

        return evt;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);

        // Unhook uses _callback and then sets it to null, so a second call does nothing.
        if (_callback is not null)
            Unhook();
    }
}
