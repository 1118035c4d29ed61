using System;
using JaldeVia.Core.Python;
using Python.Runtime;

namespace RICBox.Core
{
    /// <summary>
    /// A type representing a Device in Python (CapSense Controller, EEPROM, etc.) It exposes many properties 
    /// that are wrapped versions Python objects. The wrapped python object is kept
    /// alive in this class until the object is disposed; this ensures that the PythonObjectContainer
    /// won't be changed.
    /// </summary>
    public class Device : DeviceBase, IDevice
    {
        #region Constructor

        /// <summary>
        /// Runs after DeviceBase, so DeviceId is already set when VirtualMemory is built.
        /// </summary>
        public Device(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                RegisterMap = new RegisterMap(PythonObject.GetAttr("register_map"));
                VirtualMemory = new VirtualMemory(PythonObject.GetAttr("virtual_memory"), DeviceId);
                // The programmer also receives the raw device object.
                Programmer = new RegisterProgrammer(PythonObject.GetAttr("programmer"), pythonObject);
            });
        }
        #endregion

        #region Inherited Members

        /// <inheritdoc/>
        protected override void OnDispose()
        {
            // The base releases the shared members first, then this class releases its own
            // members.
            base.OnDispose();
            (RegisterMap as IDisposable)?.Dispose();
            (VirtualMemory as IDisposable)?.Dispose();
            (Programmer as IDisposable)?.Dispose();
        }
        #endregion

        #region Device Members

        /// <inheritdoc/>
        public IRegisterMap RegisterMap { get; private set; }

        /// <inheritdoc/>
        public IVirtualMemory VirtualMemory { get; private set; }

        /// <inheritdoc/>
        public IRegisterProgrammer Programmer { get; private set; }

        #endregion
    }
}
