/*
 * Wraps one Python config object. Its id is copied once at construction, its name is read and
 * written through Python on every access, and the Python name_changed event is relayed as
 * NameChanged.
 */
using JaldeVia.Core.Python;
using Python.Runtime;
using System;

namespace RICBox.Core
{
    public class Config : PythonObjectContainer, IConfig
    {

        private PythonEvent<Config> _nameChangedEvent;

        public event EventHandler NameChanged;

        public Config(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                // Id is cached because Configs finds wrappers by comparing it; nothing here
                // refreshes it later.
                Id = pythonObject.GetAttrAsTAndDispose<string>("id");
            });

            _nameChangedEvent = new PythonEvent<Config>(this, x => x.OnNameChanged(default), "name_changed");
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _nameChangedEvent?.Dispose();
        }

        private void OnNameChanged(PyObject self)
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }

        public string Id { get; private set; }

        public string Name
        {
            get
            {
                return Invoke(() =>
                {
                    return PythonObject.GetAttrAsTAndDispose<string>("name");
                });
            }

            set
            {
                Invoke(() =>
                {
                    // The temporary Python string is released right after it is assigned.
                    using (var pythonValue = new PyString(value))
                    {
                        PythonObject.SetAttr("name", pythonValue);
                    }
                });
            }
        }
    }

}
