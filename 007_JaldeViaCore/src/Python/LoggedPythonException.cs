/*
 * Exception that carries a Python error's type name, argument text and stack trace as strings, and
 * reports that trace through the overridden StackTrace.
 */
using System;

namespace JaldeVia.Core.Python
{
    public class LoggedPythonException : Exception
    {
        public LoggedPythonException(string message, string exceptionTypeName, string args, string stackTrace) : base(message)
        {
            ExceptionTypeName = exceptionTypeName;
            Args = args;
            StackTrace = stackTrace;
        }
        
        public override string StackTrace { get; }

        public string ExceptionTypeName { get; }

        public string Args { get; }
    }
}
