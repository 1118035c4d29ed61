/*
 * Builds immutable records from Python device objects by reading a fixed set of attributes. A
 * shared reader fills the common fields, and the I2C and SPMI variants copy that result with an
 * address read from the same object.
 */
using Python.Runtime;

namespace RICBox.Core
{
    public record AttachedDevice
    {
        public string AdapterName { get; init; }
        public string AdapterResource { get; init; }
        public string AdapterResourceName { get; init; }
        public Protocol Protocol { get; init; }
        public string Product { get; init; }
        public string Display { get; init; }

        public static AttachedDevice FromPython(PyObject pyDevice) => Read<AttachedDevice>(pyDevice);

        /// <summary>
        /// Reads the attributes shared by every attached device; the protocol is a Protocol value.
        /// </summary>
        protected static T Read<T>(PyObject pyDevice) where T : AttachedDevice, new() => new T
        {
            // Python's integer protocol value is cast straight to the enum, so a number with no
            // named Protocol member still converts without error.
            AdapterName = pyDevice.GetAttrAsTAndDispose<string>("adapter_name"),
            AdapterResource = pyDevice.GetAttrAsTAndDispose<string>("adapter_resource"),
            AdapterResourceName = pyDevice.GetAttrAsTAndDispose<string>("adapter_resource_name"),
            Protocol = (Protocol)pyDevice.GetAttrAsTAndDispose<int>("protocol"),
            Product = pyDevice.GetAttrAsTAndDispose<string>("product"),
            Display = pyDevice.GetAttrAsTAndDispose<string>("display"),
        };
    }

    public record AttachedI2cDevice : AttachedDevice
    {
        public int Address { get; init; }

        /// <summary>
        /// This hides the base factory rather than overriding it, so which one runs depends on the
        /// type named at the call site; the with expression copies the base read and sets only
        /// Address.
        /// </summary>
        public static new AttachedI2cDevice FromPython(PyObject pyDevice)
            => Read<AttachedI2cDevice>(pyDevice) with { Address = pyDevice.GetAttrAsTAndDispose<int>("address") };
    }

    public record AttachedSpmiDevice : AttachedDevice
    {
        public int Address { get; init; }

        public static new AttachedSpmiDevice FromPython(PyObject pyDevice)
            => Read<AttachedSpmiDevice>(pyDevice) with { Address = pyDevice.GetAttrAsTAndDispose<int>("address") };
    }
}
