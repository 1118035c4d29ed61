#region

using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Python.Runtime;
using JaldeVia.Core.Python;

#endregion

// ReSharper disable once CheckNamespace
namespace Python.Runtime
{
    /// <summary>
    ///     An extension of the original Python.Net extension class
    /// </summary>
    public static class PythonExtensions
    {
        /// <summary>
        /// Null before the engine is initialized, so IsNone would then throw on the null handle
        /// rather than return false.
        /// </summary>
        private static PyObject PyNone => PythonEngine.IsInitialized ? Runtime.None : null;

        public static IEnumerable<T> AsEnumerable<T>(this PyObject pyObject)
        {
            // Non-iterable objects yield an empty sequence instead of throwing.
            if (pyObject.IsIterable())
                using (var iter = new PyIterable(pyObject))
                    foreach (var item in iter)
                        yield return item.As<T>();
        }

        public static string ClassName(this PyObject pyObject)
        { 
            // The class object is disposed here; its name string comes back through
            // GetAttrAsTAndDispose.
            using (var __class = pyObject.GetAttr("__class__")) return __class.GetAttrAsTAndDispose<string>("__name__");
        }

        public static bool IsNone(this PyObject pyObject)
        {
            // Compares handles because None is a singleton in the interpreter.
            return pyObject.Handle == PyNone.Handle;
        }

        public static string GetPythonStackTrace(this PythonException pe)
        {

            string traceback;

            // Without an active environment there is no scope to import traceback into, so an
            // empty trace is returned.
            if (PyEnvironment.Current == null) return string.Empty;

            // A null Traceback means the exception carries no traceback.
            if (pe.Traceback is null) return string.Empty;

            try
            {
                traceback = string.Empty;
                PyEnvironment.Current.Invoke(scope =>
                {
                    using (var tracebackScope = scope.NewScope())
                    {
                        dynamic tb = tracebackScope.Import("traceback");
                        var pyObj = pe.Traceback;
                        traceback = tb.format_tb(pyObj).ToString();
                        
                    }
                });

                // format_tb returns a list, whose string form is "['...', '...']"; this strips the
                // two leading and two trailing characters, joins the entries and unescapes the
                // repr sequences; escaped backslashes are held as NUL (repr writes no raw NUL) until
                // last, so "\\n" stays a backslash and n. The length must be at least 4 or Substring
                // throws, and that is caught below.
                traceback = traceback.Substring(2, traceback.Length - 2 - 2).Replace("', '", string.Empty)
                    .Replace(@"\\", "\0")
                    .Replace(@"\n", "\n")
                    .Replace("\\'", "\'")
                    .Replace("\\\"", "\"")
                    .Replace("\0", "\\").Trim();
            }
            catch (Exception ex)
            {
                // A failure while formatting is reported as the trace text instead of escaping and
                // hiding the original exception.
                traceback = "Exception when capturing python stack trace: " + ex.Message;
            }

            return traceback;
        }

        public static T GetAttrAsTAndDispose<T>(this PyObject pyObject, string attribute)
        {
            using var pyValue = pyObject.GetAttr(attribute);
            return pyValue.As<T>();
        }

        public static T InvokeMethodAsTAndDispose<T>(this PyObject pyObject, string functionName, params PyObject[] args)
        {
            using var pyValue = pyObject.InvokeMethod(functionName, args);
            return pyValue.As<T>();
        }
        public static T InvokeMethodAsTAndDispose<T>(this PyObject pyObject, string functionName,  PyTuple args, PyDict kwargs)
        {
            using var pyValue = pyObject.InvokeMethod(functionName, args, kwargs);
            return pyValue.As<T>();
        }

        public static void InvokeMethodAndDispose(this PyObject pyObject, string functionName, params PyObject[] args)
        {
            // The result is discarded; the null check covers calls that yield no object.
            pyObject.InvokeMethod(functionName, args)?.Dispose();
        }
        public static void InvokeMethodAndDispose(this PyObject pyObject, string functionName,PyTuple args, PyDict kwargs)
        {
            pyObject.InvokeMethod(functionName, args, kwargs)?.Dispose();
        }

        public static string ExtractMessage(this PythonException ex, string defaultMessage = null)
        {
            // Uses the innermost exception's message, so wrapper text is skipped.
            var message = ex.GetBaseException().Message.Trim();
            var headerString = "Error :";
            
            var headerIndex = message.IndexOf(headerString);
            if (headerIndex > -1)
            {
                //Remove everything up to and including the header
                message = message[(headerIndex + headerString.Length)..].Trim();
            }

            if (message.Length > 0)
            {
                //If the message starts with a lower case letter, change it to an upper case letter
                var firstChar = message.First().ToString().ToUpper();
                // Only the first character is changed; the rest keeps its case.
                message = firstChar + message[1..];
            }
            else
            {
                // An empty message after stripping falls back to the caller's default, or the full
                // exception text.
                message = defaultMessage ?? ex.ToString();
            }

            return message; 
        }
    }
}
