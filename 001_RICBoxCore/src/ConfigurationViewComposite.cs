/*
 * Mirrors one Python composite of a configuration view. The name, device id, view and
 * documentation strings are copied once, and each Python group becomes a ConfigurationViewGroup
 * owned by this composite. Nothing is read from Python again after construction.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RICBox.Core
{
    [DebuggerDisplay("Configuration View Composite ({Name})")]
    public class ConfigurationViewComposite : PythonObjectContainer, IConfigurationViewComposite
    {
        public List<IConfigurationViewGroup> Groups { get; } = new List<IConfigurationViewGroup>();

        public ConfigurationViewComposite(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                Name = PythonObject.GetAttrAsTAndDispose<string>("name");
                DeviceId = PythonObject.GetAttrAsTAndDispose<string>("deviceid");
                View = PythonObject.GetAttrAsTAndDispose<string>("view");
                Documentation = PythonObject.GetAttrAsTAndDispose<string>("documentation");

                using (var pyGroups = PythonObject.GetAttr("groups"))
                {
                    // Unlike the view's composites, groups is read unconditionally, so a missing
                    // attribute makes GetAttr fail.
                    foreach (PyObject pyGroup in pyGroups)
                    {
                        Groups.Add(new ConfigurationViewGroup(pyGroup));
                    }
                }
            });
        }

        protected override void OnDispose()
        {
            // Groups are disposed before the base releases this composite's Python reference.
            foreach (var group in Groups.OfType<IDisposable>())
            {
                group.Dispose();
            }

            base.OnDispose();
        }

        public string Name { get; private set; }
        public string DeviceId { get; private set; }
        public string View { get; private set; }
        public string Documentation { get; private set; }
    }
}
