/*
 * Python values are read only inside the base class's Invoke calls, and Request handlers run after
 * Invoke returns. The event bridge lives from the constructor until OnDispose.
 */
using JaldeVia.Core.Python;
using Python.Runtime;

namespace RICBox.Core;

/// <summary>
/// Wraps the product's Python "ui" object: its "request" event (kind, name, value, device_id)
/// becomes Request, and get_state(name) and invoke_function(name) are called through.
/// </summary>
public class UiMediator : PythonObjectContainer, IUiMediator
{
    private readonly PythonEvent<UiMediator> _requestEvent;

    public event EventHandler<UiRequestEventArgs>? Request;

    public UiMediator(PyObject pythonObject) : base(pythonObject)
    {
        _requestEvent = new PythonEvent<UiMediator>(this, x => x.OnRequest(null!, null!, null!, null!), "request");
    }

    protected override void OnDispose()
    {
        _requestEvent.Dispose();
    }

    private void OnRequest(PyObject kind, PyObject name, PyObject value, PyObject deviceId)
    {
        UiRequestEventArgs? args = null;
        Invoke(() =>
        {
            // The kind arrives as an int and is cast without checking, so 3 becomes Disable and a
            // number outside 1 to 6 gives an unnamed RequestKind.
            args = new UiRequestEventArgs((RequestKind)kind.As<int>(), name.As<string>(), value.As<string>(), deviceId.As<string>());
        });
        // With no subscribers nothing is raised, though the args were already built.
        Request?.Invoke(this, args!);
    }

    /// <summary>
    /// Null when the driver returns None for the name.
    /// </summary>
    public UiState GetState(string name) => Invoke(() =>
    {
        // The using declarations dispose both Python objects when the lambda returns, including on
        // the None path.
        using var pyName = new PyString(name);
        using var pyState = PythonObject.InvokeMethod("get_state", pyName);
        if (pyState.IsNone())
        {
            return null!;
        }
        // Name comes from the argument, not Python; each attribute is read as a nullable type, so
        // flags and text may be null.
        return new UiState
        {
            Name = name,
            IsVisible = pyState.GetAttrAsTAndDispose<bool?>("is_visible"),
            IsEnabled = pyState.GetAttrAsTAndDispose<bool?>("is_enabled"),
            Text = pyState.GetAttrAsTAndDispose<string?>("text"),
            ToolTip = pyState.GetAttrAsTAndDispose<string?>("tooltip"),
        };
    });

    public void InvokeFunction(string name) => Invoke(() =>
    {
        using var pyName = new PyString(name);
        // The Python return value is disposed and discarded.
        PythonObject.InvokeMethodAndDispose("invoke_function", pyName);
    });

    /// <summary>
    /// Starts at 1, so a kind of 0 has no name.
    /// </summary>
    public enum RequestKind
    {
        Hide = 1,
        Show = 2,
        Disable = 3,
        Enable = 4,
        Text = 5,
        Tooltip = 6
    };
}
