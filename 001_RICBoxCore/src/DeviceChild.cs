using System;
using Python.Runtime;
using JaldeVia.Core.Python;

namespace RICBox.Core
{
    /// <summary>
    /// A type representing a Device in Python (CapSense Controller, EEPROM, etc.) It exposes many properties 
    /// that are wrapped versions Python objects. The wrapped python object is kept
    /// alive in this class until the object is disposed; this ensures that the PythonObjectContainer
    /// won't be changed.
    /// </summary>
    public class DeviceChild : PythonObjectContainer, IDevice
    {
        #region Constructor

        private readonly IDevice _parent;
        /// <summary>
        /// The parent owns DataFields, Violations and Diffs; this child releases only its own
        /// register map, memory and programmer.
        /// </summary>
        public DeviceChild(PyObject device, IDevice parent) : base(device)
        {
            _parent = parent;

            Invoke(() =>
            {
                // DeviceId is read first because the VirtualMemory constructor uses it.
                DeviceId = PythonObject.GetAttrAsTAndDispose<string>("device_id");
                RegisterMap = new RegisterMap(PythonObject.GetAttr("register_map"));
                VirtualMemory = new VirtualMemory(PythonObject.GetAttr("virtual_memory"), DeviceId);
                Programmer = new RegisterProgrammer(PythonObject.GetAttr("programmer"), PythonObject);
            });
        }
        #endregion

        #region Inherited Members

        /// <inheritdoc/>
        protected override void OnDispose()
        {
            (RegisterMap as IDisposable)?.Dispose();
            (VirtualMemory as IDisposable)?.Dispose();
            (Programmer as IDisposable)?.Dispose();
        }
        #endregion

        #region Device Members

        /// <inheritdoc/>
        public string DeviceId { get; private set; }

        /// <inheritdoc/>
        public IDataFieldLiveMap DataFields => _parent.DataFields;

        /// <inheritdoc/>
        public IViolationCollector Violations => _parent.Violations;

        /// <inheritdoc/>
        public IDiffManager Diffs => _parent.Diffs;

        /// <inheritdoc/>
        public IRegisterMap RegisterMap { get; private set; }

        /// <inheritdoc/>
        public IVirtualMemory VirtualMemory { get; private set; }

        /// <inheritdoc/>
        public IRegisterProgrammer Programmer { get; private set; }

        /// <inheritdoc/>
        public DriverInfo DriverInfo => _parent.DriverInfo;

        /// <inheritdoc/>
        public bool IsConnected => _parent.IsConnected;

        #endregion
    }
}
