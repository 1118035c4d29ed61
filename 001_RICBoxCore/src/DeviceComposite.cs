using System;
using Python.Runtime;
using JaldeVia.Core.Python;
using System.Collections.Generic;

namespace RICBox.Core
{
    /// <summary>
    /// A type representing a Device in Python (CapSense Controller, EEPROM, etc.) It exposes many properties 
    /// that are wrapped versions Python objects. The wrapped python object is kept
    /// alive in this class until the object is disposed; this ensures that the PythonObjectContainer
    /// won't be changed.
    /// </summary>
    public class DeviceComposite : DeviceBase, IDevice, IDeviceComposite
    {
        #region Constructor

        /// <summary>
        /// Keyed by the child DeviceId; a duplicate id overwrites the earlier entry.
        /// </summary>
        public Dictionary<string, IDevice> Devices { get; } = new();

        public DeviceComposite(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                using var items = PythonObject.InvokeMethod("items");
                foreach (var obj in items)
                {
                    using var tuple = PyTuple.AsTuple(obj);
                    // Each child gets this composite as its parent, so the children share the
                    // parent's data fields, violations and diffs.
                    var device = new DeviceChild(tuple[1], this);
                    Devices[device.DeviceId] = device;
                    obj.Dispose();
                };
            });
        }
        #endregion

        #region Inherited Members

        /// <inheritdoc/>
        protected override void OnDispose()
        {
            // Children are disposed before the base, while the shared members they point to are
            // still alive.
            foreach (var device in Devices.Values)
            {
                (device as IDisposable)?.Dispose();
            }
            base.OnDispose();
            Devices.Clear();
        }
        #endregion

        #region Device Members

        /// <inheritdoc/>
        public IRegisterMap? RegisterMap => null;

        /// <inheritdoc/>
        public IVirtualMemory? VirtualMemory => null;

        /// <inheritdoc/>
        public IRegisterProgrammer? Programmer => null;

        #endregion
    }
}
