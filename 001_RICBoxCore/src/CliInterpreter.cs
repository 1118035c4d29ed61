/*
 * Creates a Python CliInterpreter instance for a given product object and forwards text commands
 * to its interpret method, returning the reply as a string.
 */
using JaldeVia.Core.Python;
using System.Linq;
using Python.Runtime;
using JaldeVia.Core;
using JaldeVia.Core.Common;
using JaldeVia.Core.CSharp;

namespace RICBox.Core
{
    public class CliInterpreter : PythonObjectContainer, ICliInterpreter
    {
        public CliInterpreter(PyObject product)
        {

            PythonObject = CreateCliInterpreter(product);
        }

        private static PyObject CreateCliInterpreter(PyObject product)
        {
            PyObject cliInterpreter = null;
            // Imports the class and constructs the instance inside the scope that Env.Invoke
            // supplies. The class object is disposed once the instance exists, and the instance is
            // kept as PythonObject.
            Env.Invoke((scope) =>
            {
                scope.Exec("from ixtenor.cli import CliInterpreter");
                dynamic cliInterpreterClass = scope.Eval("CliInterpreter");
                using (cliInterpreterClass)
                {
                    cliInterpreter = cliInterpreterClass(product);
                }
            });

            return cliInterpreter;
        }

        public string Interpret(string input)
        {
            return Invoke(() =>
            {
                // Both the input string and the response are disposed once the reply has been
                // converted to a .NET string.
                using var pyInput = new PyString(input);
                using var interpretResponse = PythonObject.InvokeMethod("interpret", pyInput);
                return interpretResponse.As<string>();
            });
        }
    }
}
