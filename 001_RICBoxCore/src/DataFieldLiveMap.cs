using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Python.Runtime;
using JaldeVia.Core.Python;

namespace RICBox.Core
{
    /// <summary>
    /// A mapping from Device instances to data fields. 
    /// Data fields can only be accessed by <see langword="string"/> the associated DataField.
    /// It caches the DataField instances that have been accessed and only creates a new one if not yet cached.
    /// </summary>
    public class DataFieldLiveMap : PythonObjectContainer, IDataFieldLiveMap
    {
        #region DataField Object Lifetime

        /// <summary>
        /// The cache is keyed by canonical name, so entries looked up under different names for the
        /// same field share one wrapper.
        /// </summary>
        private readonly Dictionary<string, IDataFieldLive> _dataFieldLives = new();

        /// <summary>
        /// Owns every cached data field wrapper and disposes of them here, so callers must not keep
        /// using those wrappers afterwards.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            _valueChangedEvent.Dispose();
            foreach ((var _, var dataField) in _dataFieldLives)
            {
                if (dataField is IDisposable disposable)
                    disposable.Dispose();
            }
            _dataFieldLives.Clear();
        }
        #endregion

        #region ValueChanged event

        /// <inheritdoc/>
        public event EventHandler<DataFieldLiveChangedEventArgs>? ValueChanged;
        
        private readonly PythonEvent<DataFieldLiveMap> _valueChangedEvent;

        /// <summary>
        /// Raised for every property change on any field, with no filtering.
        /// </summary>
        private void OnValueChanged(PyObject dataFieldLive, PyObject args)
        {
            // Only generate an event if the data got updates is relevant to the UI

            string? canonicalName = null;
            string? propertyName = null;
            Invoke(() =>
            {
                canonicalName = dataFieldLive.GetAttrAsTAndDispose<string>("canonical_name");
                propertyName = args[0].As<string>();
            });

            ValueChanged?.Invoke(this, new DataFieldLiveChangedEventArgs(canonicalName, propertyName));
        }

        #endregion

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="pythonObject"> The Python DatafieldLiveMap object </param>
        public DataFieldLiveMap(PyObject pythonObject) : base(pythonObject)
        {
            // The arguments given here are placeholders; the Python signal supplies the real ones
            // when it fires.
            _valueChangedEvent = new(this, x => x.OnValueChanged(default!, default!), "value_changed");
        }

        #region Public Members

        /// <inheritdoc/>
        public bool Contains(string canonicalName) => Invoke(() =>
        {
            using var pystr = new PyString(canonicalName);
            return PythonObject.InvokeMethodAsTAndDispose<bool>("__contains__", pystr);
        });

        /// <summary>
        /// Takes a snapshot of the names first, so the Python iterator is not held outside Invoke;
        /// the wrappers are created lazily as the enumeration proceeds.
        /// </summary>
        private IEnumerator<IDataFieldLive> CreateEnumerator()
        {
            // List of data field names
            var names = new List<string>();
            Invoke(() =>
            {
                foreach (var name in PythonObject)
                {
                    names.Add(name.ToString());
                    name.Dispose();
                }
            });

            // Iterate each name and return it using this[], which calls the Python data field getter and potentially creates a DataField
            return names.Select(n => this[n]).GetEnumerator();
        }

        /// <inheritdoc/>
        public IEnumerator<IDataFieldLive> GetEnumerator()
        {
            return CreateEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return CreateEnumerator();
        }

        /// <inheritdoc/>
        public IDataFieldLive this[string name] => Retrieve(name)!;

        #endregion

        #region Helper Methods

        // Helper function look up a name and create a C# data field
        IDataFieldLive? Retrieve(string name)
        {
            IDataFieldLive? dataField = null;

            Invoke(() =>
            {
                // Retrieve object based on DataFieldName
                var pyDataFieldLive = PythonObject[name];

                // Retrieve canonical name for lookup on the cache
                var candidateName = pyDataFieldLive.GetAttrAsTAndDispose<string>("canonical_name");

                // If the data field has already been cached, return it
                if (_dataFieldLives.ContainsKey(candidateName))
                {
                    dataField = _dataFieldLives[candidateName];
                    pyDataFieldLive.Dispose();
                }
                else // Not cached, create the appropriate data field
                {
                    // Cached wrappers are never evicted until Dispose; FromPython throws for class
                    // types it does not support.
                    _dataFieldLives[candidateName] = DataFieldLive.FromPython(pyDataFieldLive);
                    dataField = _dataFieldLives[candidateName];
                }
            });
            return dataField;
        }
        #endregion        
    }
}
