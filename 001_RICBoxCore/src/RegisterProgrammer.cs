/*
 * Reads and writes device registers through a Python register programmer, addressing them by
 * register object, register name or raw offset, with an optional memory type. Arguments reach
 * Python as keywords, and every call is wrapped in Invoke. The constructor also imports three copy
 * helpers from a Python module and keeps handles to them. The ...AndCopyToVirtual methods call
 * those helpers with the stored device object, and OnDispose releases the handles.
 */
using JaldeVia.Core;
using JaldeVia.Core.Python;
using Python.Runtime;
using System.Numerics;

namespace RICBox.Core
{
  public class RegisterProgrammer : PythonObjectContainer, IRegisterProgrammer
  {
    /// <summary>
    /// pyDevice is kept for the copy helpers and for the name lookup in Write; OnDispose releases
    /// the three handles but not this object.
    /// </summary>
    public RegisterProgrammer(PyObject pythonObject, PyObject pyDevice) : base(pythonObject)
    {
      _pyDevice = pyDevice;

      // Each helper is imported into the scope with Exec, then fetched by name with Eval and kept
      // in a field.
      PyEnvironment.Current.Invoke((PyModule scope) =>
      {
        scope.Exec("from ixtenor.io.register_programmer import copy_offset_to_virtual");
        scope.Exec("from ixtenor.io.register_programmer import copy_register_to_virtual");
        scope.Exec("from ixtenor.io.register_programmer import copy_bitset_to_virtual");
        _copyOffsetToVirtualHandle = scope.Eval("copy_offset_to_virtual");
        _copyRegisterToVirtualHandle = scope.Eval("copy_register_to_virtual");
        _copyBitsetToVirtualHandle = scope.Eval("copy_bitset_to_virtual");
      });
    }

    protected override void OnDispose()
    {
      base.OnDispose();

      _copyOffsetToVirtualHandle?.Dispose();
      _copyRegisterToVirtualHandle?.Dispose();
      _copyBitsetToVirtualHandle?.Dispose();
    }

    public BigInteger Read(PyObject register, string? memoryName = null)
    {
      return Invoke(() => 
      {
        // The positional tuple stays empty; source and memtype go to read as keywords, and the
        // caller's register object is not disposed here.
        using var pyPosArgs = new PyTuple();
        using var pyKwArgs = new PyDict();
        pyKwArgs["source"] = register;
        pyKwArgs["memtype"] = memoryName.ToPython();
        return PythonObject.InvokeMethodAsTAndDispose<BigInteger>("read", pyPosArgs, pyKwArgs);
      });
    }

    /// <summary>
    /// Reads length values starting at offset, and the Python result is converted to a BigInteger
    /// array.
    /// </summary>
    public BigInteger[] Read(int offset, int length, string? memoryName = null)
    {
      return Invoke(() => 
      {
        using var pyPosArgs = new PyTuple();
        using var pyKwArgs = new PyDict();
        pyKwArgs["source"] = offset.ToPython();
        pyKwArgs["length"] = length.ToPython();
        pyKwArgs["memtype"] = memoryName.ToPython();
        return PythonObject.InvokeMethodAsTAndDispose<BigInteger[]>("read", pyPosArgs, pyKwArgs);
      });
    }

    /// <summary>
    /// Passes value, target and memtype as keywords to the Python write; memtype is passed even
    /// when memoryName is null.
    /// </summary>
    public void Write(BigInteger value, PyObject register, string? memoryName = null)
    {
      Invoke(() => 
      {
        using var pyPosArgs = new PyTuple();
        using var pyKwArgs = new PyDict();
        pyKwArgs["value"] = value.ToPython();
        pyKwArgs["target"] = register;
        pyKwArgs["memtype"] = memoryName.ToPython();
        PythonObject.InvokeMethodAndDispose("write", pyPosArgs, pyKwArgs);
      });
    }

    /// <summary>
    /// The register is looked up by name in the device's register map, as RegisterMap.FindRegister
    /// does.
    /// </summary>
    public void Write(BigInteger value, string register, string? memoryName = null)
    {
      // The name is resolved through the device's register_map.find_register, and the PyObject
      // overload writes the found object before it is disposed on leaving the callback.
      Invoke(() =>
      {
        using var pyRegisterMap = _pyDevice.GetAttr("register_map");
        using var pyName = new PyString(register);
        using var pyRegister = pyRegisterMap.InvokeMethod("find_register", pyName);
        Write(value, pyRegister, memoryName);
      });
    }

    public void Write(BigInteger value, int offset, string? memoryName = null)
    {
      Invoke(() =>
      {
        using var pyPosArgs = new PyTuple();
        using var pyKwArgs = new PyDict();
        pyKwArgs["value"] = value.ToPython();
        pyKwArgs["target"] = offset.ToPython();
        pyKwArgs["memtype"] = memoryName.ToPython();
        PythonObject.InvokeMethodAndDispose("write", pyPosArgs, pyKwArgs);
      });
    }

    public BigInteger[] ReadOffsetAndCopyToVirtual(int offset, int length, string? memoryName = null)
    {
      return Invoke(() => 
      {
        using var posArgs = new PyTuple();
        using var kwArgs = new PyDict();
        kwArgs["offset"] = offset.ToPython();
        kwArgs["length"] = length.ToPython();
        kwArgs["device"] = _pyDevice;
        kwArgs["memtype"] = memoryName.ToPython();
        // The handle is set once the constructor has run, and this helper gets offset, length,
        // device and memtype as keywords.
        using var data = _copyOffsetToVirtualHandle!.Invoke(posArgs, kwArgs);
        return data.As<BigInteger[]>();
      });
    }

    public BigInteger ReadRegisterAndCopyToVirtual(string canonicalName)
    {
      return Invoke(() => 
      {
        using var pyName = new PyString(canonicalName);
        // Unlike the offset copy, this helper takes the canonical name and the device as
        // positional arguments.
        using var data = _copyRegisterToVirtualHandle!.Invoke(pyName, _pyDevice);
        return data.As<BigInteger>();
      });
    }

    public BigInteger ReadBitsetAndCopyToVirtual(string canonicalName)
    {
      return Invoke(() =>
      {
        using var pyName = new PyString(canonicalName);
        using var data = _copyBitsetToVirtualHandle!.Invoke(pyName, _pyDevice);
        return data.As<BigInteger>();
      });
    }

    private readonly PyObject _pyDevice;
    private PyObject? _copyOffsetToVirtualHandle;
    private PyObject? _copyRegisterToVirtualHandle;
    private PyObject? _copyBitsetToVirtualHandle;
  }
}
