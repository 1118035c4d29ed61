/*
 * Wraps a Python register and copies its name, offset, size, length, bytes per register and
 * endianness into C# properties once, at construction. Later changes on the Python side are
 * therefore not seen through these properties. ValueFromRegisterValues passes the raw register
 * values, together with the cached BytesPerRegister and Endianness, to the Python coalesce helper
 * and returns the result as a BigInteger.
 */
using Python.Runtime;
using JaldeVia.Core.Python;
using System.Numerics;

namespace RICBox.Core
{
    public class Register : PythonObjectContainer, IRegister
    {
        public Register(PyObject pythonObject) : base(pythonObject)
        {
            Invoke(() =>
            {
                CanonicalName = PythonObject.GetAttrAsTAndDispose<string>("canonical_name");
                Offset = PythonObject.GetAttrAsTAndDispose<int>("offset");
                Size = PythonObject.GetAttrAsTAndDispose<int>("size");
                Length = PythonObject.GetAttrAsTAndDispose<int>("length");
                BytesPerRegister = PythonObject.GetAttrAsTAndDispose<int>("bytes_per_register");
                Endianness = PythonObject.GetAttrAsTAndDispose<string>("endianness");
            });
        }

        public BigInteger ValueFromRegisterValues(UInt64[] values)
        {
            return Env.Invoke(scope =>
            {
                using PyList pyValues = new PyList(values.Select(x => new PyInt(x)).ToArray());
                using PyInt pyBytesPerRegister = new PyInt(BytesPerRegister);
                using PyString pyEndianness = new PyString(Endianness);
                // The helper module is imported on every call.
                dynamic bitOperations = scope.Import("ixtenor.util.bitoperations");
                using dynamic bitOp = bitOperations;
                using PyObject result = bitOp.coalesce(pyValues, pyBytesPerRegister, pyEndianness);
                // Converting to BigInteger means the result is not limited to 64 bits.
                return result.As<BigInteger>();
            });
        }

        public string CanonicalName { get; private set; }

        public int Offset { get; private set; }

        public int Size { get; private set; }

        public int Length { get; private set; }

        public int BytesPerRegister { get; private set; }

        public string Endianness { get; private set; }
    }
}
