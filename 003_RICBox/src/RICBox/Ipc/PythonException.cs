/*
 * Exception holding Python error details supplied by the caller: the constructor stores the
 * message, Python type name, arguments and stack trace as given. Message and StackTrace return
 * these stored strings instead of the base values.
 */
using System;

namespace RICBox.Ipc;

public class PythonException : Exception
{
    private readonly string _message;
    private readonly string _pythonExceptionTypeName;
    private readonly string _args;
    private readonly string _stackTrace;

    public PythonException(string message, string pythonExceptionTypeName, string args, string stackTrace)
    {
        _message = message;
        _pythonExceptionTypeName = pythonExceptionTypeName;
        _args = args;
        _stackTrace = stackTrace;
    }

    public override string Message => _message;

    public string PythonExceptionTypeName => _pythonExceptionTypeName;

    public string Args => _args;

    public override string StackTrace => _stackTrace;
}
