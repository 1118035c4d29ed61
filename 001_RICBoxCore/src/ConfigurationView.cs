/*
 * Builds a read-only .NET tree of a Python configuration view at construction. The tree holds the
 * view's name and a ConfigurationViewGroup for each Python group. If the Python object has a
 * composites attribute, it also holds a ConfigurationViewComposite for each composite. The view
 * creates these children up front, owns them, and disposes them before its own Python reference is
 * released.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RICBox.Core
{
    [DebuggerDisplay("Configuration View ({Name})")]
    public class ConfigurationView : PythonObjectContainer, IConfigurationView
    {
        public List<IConfigurationViewGroup> Groups { get; } = new List<IConfigurationViewGroup>();
        public List<IConfigurationViewComposite> Composites { get; } = new List<IConfigurationViewComposite>();

        public ConfigurationView(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                Name = PythonObject.GetAttrAsTAndDispose<string>("name");

                using (var pyGroups = PythonObject.GetAttr("groups"))
                {
                    foreach (PyObject pyGroup in pyGroups)
                    {
                        Groups.Add(new ConfigurationViewGroup(pyGroup));
                    }

                    // composites is optional; without it, Composites stays empty.
                    if (PythonObject.HasAttr("composites"))
                    {
                        using (var pyComposites = PythonObject.GetAttr("composites"))
                        {
                            foreach (PyObject pyComposite in pyComposites)
                            {
                                Composites.Add(new ConfigurationViewComposite(pyComposite));
                            }
                        }
                    }
                }
            });
        }

        protected override void OnDispose()
        {
            // Children are disposed before base.OnDispose, so their Python references are released
            // before the view's own.
            foreach (var group in Groups.OfType<IDisposable>())
            {
                group.Dispose();
            }

            foreach (var composite in Composites.OfType<IDisposable>())
            {
                composite.Dispose();
            }

            base.OnDispose();
        }

        public string Name { get; private set; }
    }
}
