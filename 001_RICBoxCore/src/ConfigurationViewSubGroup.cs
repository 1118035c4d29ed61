/*
 * Holds a view subgroup's name and the string forms of its field names, both copied from the
 * Python object once at construction. Unlike ConfigurationViewGroup, it has no nested wrappers to
 * dispose.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System.Collections.Generic;
using System.Diagnostics;

namespace RICBox.Core
{
    [DebuggerDisplay("Configuration View SubGroup ({Name})")]
    public class ConfigurationViewSubGroup : PythonObjectContainer, IConfigurationViewSubGroup
    {
        public List<string> DataFields { get; } = new List<string>();

        public ConfigurationViewSubGroup(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                this.Name = PythonObject.GetAttrAsTAndDispose<string>("name");

                using (var pyDataFields = PythonObject.GetAttr("fields"))
                {
                    // Field names keep the iteration order of the Python fields sequence.
                    foreach (var pyDataFieldName in pyDataFields.AsEnumerable<PyObject>())
                    {
                        DataFields.Add(pyDataFieldName.ToString());
                    }
                }
            });
        }

        public string Name { get; private set; }
    }
}
