/*
 * Converts .NET BigInteger values and BigInteger arrays to and from Python ints and lists of ints.
 * The two sides exchange little-endian two's-complement bytes, and Python code run through
 * PyEnvironment.Current builds or splits each int. Encoding evaluates int.from_bytes over the
 * bytes; decoding runs int.to_bytes in Python and rebuilds the value with the BigInteger
 * byte-array constructor. CanEncode and CanDecode decide which types reach the Try methods.
 */
#region

using System;
using System.Linq;
using System.Numerics;
using NLog;
using Python.Runtime;
#endregion

namespace JaldeVia.Core.Python
{
    public class BigIntegerCodec : IPyObjectEncoder, IPyObjectDecoder
    {

        public bool CanEncode(Type type)
        {

            return type == typeof(BigInteger) || type == typeof(BigInteger[]);
        }

        public PyObject TryEncode(object value)
        {

            if (value.GetType() == typeof(BigInteger))
            {
                return PyEnvironment.Current.Invoke(scope =>
                {
                    // ToByteArray gives little-endian two's complement, which matches the 'little'
                    // byte order the Python expression reads.
                    var bigIntBytes = ((BigInteger) value).ToByteArray();
                    using (var pyLocals = new PyDict())
                    {
                        
                        pyLocals["bigIntBytes"] = bigIntBytes.ToPython();
                        // The flag from IsNegativeTwosComplement decides whether Python treats the
                        // top bit as a sign; with false, the same bytes read as a non-negative
                        // int.
                        pyLocals["signed"] = bigIntBytes.IsNegativeTwosComplement().ToPython();
                        var code = "int.from_bytes(bytes(bigIntBytes), 'little', signed=signed)";
                        var result = scope.Eval<PyObject>(code, pyLocals);
                        return result;
                    }

                });
            }
            else
            {

                // This branch casts to BigInteger[], so it relies on CanEncode having admitted
                // only the two BigInteger types.
                return PyEnvironment.Current.Invoke(scope =>
                {
                    var listOfbigIntBytes = ((BigInteger[]) value).Select(x => x.ToByteArray()).ToList();
                    var listOfSigned = listOfbigIntBytes.Select(x => x.IsNegativeTwosComplement()).ToList();
                    using (var pyLocals = new PyDict())
                    {
                        pyLocals["listOfByteArrays"] = listOfbigIntBytes.ToPython();
                        pyLocals["listOfSignedFlags"] = listOfSigned.ToPython();
                        var code =
                            "[int.from_bytes(bytes(bigIntBytes), 'little', signed=signed) for bigIntBytes, signed in zip(listOfByteArrays, listOfSignedFlags)]";
                        var result = scope.Eval<PyObject>(code, pyLocals);
                        return result;
                    }

                });
            }
        }

        public bool CanDecode(PyType objectType, Type targetType)
        {
            return targetType == typeof(BigInteger) || targetType == typeof(BigInteger[]);
        }

        public bool TryDecode<T>(PyObject pyObj, out T value)
        {
            value = default;
            // Python None decodes as success with the default value: zero for BigInteger, null for
            // an array.
            if (pyObj.IsNone())
            {
                return true;
            }

            try
            {

                if (typeof(T) == typeof(BigInteger))
                {
                    value = (T) (object) GetBigIntegerFromPython(pyObj);
                }
                else
                {

                    var valueAsBigIntegers = new System.Collections.Generic.List<BigInteger>();
                    // A non-iterable object yields no items, so it decodes to an empty array. Each
                    // item is disposed once it is converted.
                    foreach (var pyLong in pyObj.AsEnumerable<PyInt>())
                        using (pyLong)
                        {
                            valueAsBigIntegers.Add(GetBigIntegerFromPython(pyLong));
                        }
                    
                    value = (T) (object) valueAsBigIntegers.ToArray();
                    
                }

                return true;
            }
            catch (Exception)
            {
                
            }

            // This is reached after any conversion exception, with value still default.
            return false;
        }

        private static BigInteger GetBigIntegerFromPython(PyObject pyObject)
        {
            return PyEnvironment.Current.Invoke(scope =>
            {
                byte[] bigIntBytes = null;
                int signBit;

                using (var pyLocals = new PyDict())
                {
                    pyLocals["py_value"] = pyObject;
                    // The byte count passed to to_bytes is bit_length, at least 1, which leaves
                    // room for the sign bit, so signed=True writes two's complement that
                    // BigInteger reads back. For example, -1 gives the byte 0xFF and decodes to
                    // -1, while 255 gives FF then seven zero bytes and decodes to 255.
                    const string code = @"
as_int = int(py_value)
bigIntBytes = bytes(as_int.to_bytes(max(as_int.bit_length(), 1), 'little', signed=True))
signBit = as_int < 0";
                    scope.Exec(code, pyLocals);
                    bigIntBytes = pyLocals.GetItem("bigIntBytes").As<byte[]>();
                    signBit = pyLocals.GetItem("signBit").As<int>();
                }
                
                var bi = new BigInteger(bigIntBytes);
                // Adds 2^(8n-2) twice, which is 2^(8n-1) for n bytes, and negates the difference.
                // For example, the byte 0xFF read as 255 becomes -(128-255) = 127.
                if(signBit == 1 && bi.Sign != -1) bi = -BigInteger.Add(BigInteger.Add(BigInteger.Pow(2, bigIntBytes.Length * 8 - 2), BigInteger.Pow(2, bigIntBytes.Length * 8 - 2)), BigInteger.Negate(bi));
                return bi;

            });
        }
    }
}
