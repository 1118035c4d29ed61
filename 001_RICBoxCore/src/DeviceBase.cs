using Python.Runtime;
using JaldeVia.Core.Python;
using System;
using System.Linq;

namespace RICBox.Core
{
    /// <summary>
    /// A type representing a Device in Python (CapSense Controller, EEPROM, etc.) It exposes many properties 
    /// that are wrapped versions Python objects. The wrapped python object is kept
    /// alive in this class until the object is disposed; this ensures that the PythonObjectContainer
    /// won't be changed.
    /// </summary>
    public abstract class DeviceBase : PythonObjectContainer
    {
        #region Constructor

        public DeviceBase(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                DataFields = new DataFieldLiveMap(PythonObject.GetAttr("datafields"));
                Violations = new ViolationCollector(PythonObject.GetAttr("violations"));
                Diffs = new DiffManager(PythonObject.GetAttr("diffs"));
                DriverInfo = new DriverInfo(PythonObject.GetAttrAsTAndDispose<string>("driver_ver"));
                // Some devices have no "device_id", in which case DeviceId stays null.
                if (PythonObject.HasAttr("device_id"))
                    DeviceId = PythonObject.GetAttrAsTAndDispose<string>("device_id");
            });

            // Subscribes after Invoke has assigned Violations; OnDispose unsubscribes before
            // Violations is disposed.
            Violations.CollectionChanged += Violations_CollectionChanged;
            // Violations already present at start reach their fields the same way.
            Violations_CollectionChanged(Violations, new ViolationCollectionChangedEventArgs(Violations.Violations, []));
        }
        #endregion

        #region Inherited Members

        /// <inheritdoc/>
        protected override void OnDispose()
        {
            Violations.CollectionChanged -= Violations_CollectionChanged;
            (DataFields as IDisposable)?.Dispose();
            (Violations as IDisposable)?.Dispose();
            (Diffs as IDisposable)?.Dispose();
        }
        #endregion

        #region Device Changes

        /// <summary>
        /// Violations are grouped by field, so each field gets at most one ViolationsChanged event
        /// per batch. A name that is not in DataFields makes the lookup fail.
        /// </summary>
        private void Violations_CollectionChanged(object? sender, ViolationCollectionChangedEventArgs e)
        {
            foreach (var added in e.Added.GroupBy(x => x.CanonicalName))
            {
                DataFields[added.Key].AddViolations(added.ToArray());
            }

            foreach (var removed in e.Removed.GroupBy(x => x.CanonicalName))
            {
                DataFields[removed.Key].RemoveViolations(removed.ToArray());
            }
        }

        #endregion

        #region Device Members

        /// <inheritdoc/>
        public string DeviceId { get; private set; }

        /// <inheritdoc/>
        public DriverInfo DriverInfo { get; private set; }

        /// <inheritdoc/>
        public IDataFieldLiveMap DataFields { get; private set; }

        /// <inheritdoc/>
        public IViolationCollector Violations { get; private set; }

        /// <inheritdoc/>
        public IDiffManager Diffs { get; private set; }

        /// <inheritdoc/>
        public bool IsConnected => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<bool>("is_connected");
        });

        #endregion
    }
}
