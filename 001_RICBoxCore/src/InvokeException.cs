namespace RICBox.Core;

/// <summary>
/// An exception carrying the message of an exception raised on the Python side.
/// </summary>
public class InvokeException : Exception
{
    /// <summary>
    /// Only the message text is carried; no inner exception is attached.
    /// </summary>
    public InvokeException(string python_exception)
        : base(python_exception)
    {
    }
}
