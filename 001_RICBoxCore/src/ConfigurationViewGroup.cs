/*
 * Copies one Python view group into .NET. It takes the group name, the names in its fields
 * sequence as strings, and an indexed field group wrapper for each indexed_field_groups entry.
 * When subgroups is present, it also takes a subgroup wrapper for each entry. Everything is read
 * once in the constructor. The group owns the wrappers it created and disposes them with itself;
 * DataFields holds plain strings and needs no disposal.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RICBox.Core
{
    [DebuggerDisplay("Configuration View Group ({Name})")]
    public class ConfigurationViewGroup : PythonObjectContainer, IConfigurationViewGroup
    {
        public List<string> DataFields { get; } = new List<string>();

        public List<IConfigurationViewIndexedFieldGroup> IndexedFieldGroups { get; } = new List<IConfigurationViewIndexedFieldGroup>();

        public List<IConfigurationViewSubGroup> SubGroups { get; } = new List<IConfigurationViewSubGroup>();

        public ConfigurationViewGroup(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                this.Name = PythonObject.GetAttrAsTAndDispose<string>("name");

                using (var pyDataFields = PythonObject.GetAttr("fields"))
                {
                    // Each field name is taken from the string form of the Python item, in the
                    // sequence's iteration order.
                    foreach (var pyDataFieldName in pyDataFields.AsEnumerable<PyObject>())
                    {
                        DataFields.Add(pyDataFieldName.ToString());
                    }
                }

                using (var pyIndexedFieldGroups = PythonObject.GetAttr("indexed_field_groups"))
                {
                    foreach (var pyIndexedFieldGroup in pyIndexedFieldGroups.AsEnumerable<PyObject>())
                    {
                        IndexedFieldGroups.Add(new ConfigurationViewIndexedFieldGroup(pyIndexedFieldGroup));
                    }
                }

                // subgroups is optional, whereas fields and indexed_field_groups are read
                // unconditionally.
                if (PythonObject.HasAttr("subgroups"))
                {
                    using (var pySubGroups = PythonObject.GetAttr("subgroups"))
                    {
                        foreach (var pySubGroup in pySubGroups.AsEnumerable<PyObject>())
                        {
                            SubGroups.Add(new ConfigurationViewSubGroup(pySubGroup));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The indexed field groups and the subgroups are disposed with the group.
        /// </summary>
        protected override void OnDispose()
        {
            // Wrappers are disposed before base.OnDispose releases the group's own Python object.
            foreach (var indexedFieldGroup in IndexedFieldGroups.OfType<IDisposable>())
            {
                indexedFieldGroup.Dispose();
            }

            foreach (var subGroup in SubGroups.OfType<IDisposable>())
            {
                subGroup.Dispose();
            }

            base.OnDispose();
        }

        public string Name { get; private set; }
    }
}
