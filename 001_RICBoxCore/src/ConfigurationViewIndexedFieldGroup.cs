/*
 * Converts a Python mapping of index to field names into a dictionary of int to string lists,
 * along with the group name, once at construction.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System.Collections.Generic;
using System.Diagnostics;

namespace RICBox.Core
{
    [DebuggerDisplay("Configuration View Indexed Group ({Name})")]
    public class ConfigurationViewIndexedFieldGroup : PythonObjectContainer, IConfigurationViewIndexedFieldGroup
    {
        public Dictionary<int, List<string>> DataFields { get; } = new Dictionary<int, List<string>>();

        public ConfigurationViewIndexedFieldGroup(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                Name = PythonObject.GetAttrAsTAndDispose<string>("name");

                using (var pyIndexedFields = PythonObject.GetAttr("indexed_fields"))
                {
                    // Walks the mapping's items() pairs. For example, a Python value {2: ["a",
                    // "b"]} yields DataFields[2] = ["a", "b"].
                    using var pyDict = pyIndexedFields.InvokeMethod("items");
                    using var iterPy = PyIter.GetIter(pyDict);

                    foreach (PyObject item in iterPy)
                    {
                        using (var pyTuple = PyTuple.AsTuple(item))
                        {
                            var index = pyTuple[0].As<int>();
                            var fieldNames = new List<string>();

                            // The pair's second element is iterated, and each entry is stored by
                            // its string form.
                            foreach (PyObject fieldNameObject in pyTuple[1])
                            {
                                fieldNames.Add(fieldNameObject.ToString());
                            }

                            // Assigning through the indexer replaces any list already stored under
                            // the same int, instead of throwing as Add would.
                            DataFields[index] = fieldNames;
                        }
                    }
                }
            });
        }

        public string Name { get; private set; }
    }
}
