/*
 * Wraps a Python virtual memory that is either one block or, when has_memtypes is set, a set of
 * named blocks. Each read, write, length or offset call picks the block by memory name and calls
 * the matching Python method. A Python changed event is forwarded as Changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Python.Runtime;
using JaldeVia.Core.Python;
using static Python.Runtime.Py;

namespace RICBox.Core
{
  public class VirtualMemory : PythonObjectContainer, IVirtualMemory
  {
    public bool HasMemTypes { get; private set; }
    public IReadOnlyList<string> MemoryNames { get; private set; }


    /// <summary>
    /// deviceId is only copied into each VirtualMemoryChangedEventArgs.
    /// </summary>
    public VirtualMemory(PyObject pythonObject, string deviceId = null)
      : base(pythonObject)
    {
      _deviceId = deviceId;
      Invoke(() =>  
      {
        var memNames = new List<string>();
        HasMemTypes = PythonObject.GetAttrAsTAndDispose<bool>("has_memtypes");
        // Without memory types, MemoryNames stays empty.
        if (HasMemTypes)
        {
          using var pyMemNames = PythonObject.GetAttr("memtype_names");
          foreach (var pyMemName in pyMemNames)
          {
            memNames.Add(pyMemName.ToString());
          }
        }
        MemoryNames = memNames;
      });
      _changedEvent = new PythonEvent<VirtualMemory>(this, x => x.OnChanged(null, null, null, null), "changed");
    }

    protected override void OnDispose()
    {
      base.OnDispose();

      _changedEvent?.Dispose();
    }

    public event EventHandler<VirtualMemoryChangedEventArgs>? Changed;

    /// <summary>
    /// pySource is not used, and the memory name comes from the instance that raised the event.
    /// </summary>
    private void OnChanged(PyObject? virtualMemoryInstance, PyObject? pyData, PyObject? pyOffset, PyObject? pySource)
    {
      string name = null;
      int offset = 0;
      ulong[] data = Array.Empty<ulong>();
      Invoke(() => 
      {
        name = virtualMemoryInstance.GetAttrAsTAndDispose<string>("name");
        offset = pyOffset.As<int>();
        data = pyData.As<ulong[]>();
      });

      var args = new VirtualMemoryChangedEventArgs(name, offset, data, _deviceId);
      Changed?.Invoke(this, args);
    }

    /// <summary>
    /// With memory types, the name (None when null) indexes the Python object; without them, the
    /// whole object is used and memoryName is ignored.
    /// </summary>
    private PyObject GetInternalVirtualMemory(string memoryName)
    {
      using var pyMemName = memoryName is null ? Runtime.None : new PyString(memoryName);
      return HasMemTypes ? PythonObject[pyMemName] : PythonObject;
    }

    public ulong[] Read(int length, string memoryName = null)
    {
      return Invoke(() => 
      {
        var internalVirtualMemory = GetInternalVirtualMemory(memoryName);
        using var pyLength = new PyInt(length);
        // read takes only a length, while ReadAtOffset also passes the start offset.
        return internalVirtualMemory.InvokeMethodAsTAndDispose<ulong[]>("read", pyLength);
      });
    }

    public ulong[] ReadAtOffset(int offset, int length, string memoryName = null)
    {
      return Invoke(() => 
      {
        var internalVirtualMemory = GetInternalVirtualMemory(memoryName);

        using var pyOffset = new PyInt(offset);
        using var pyLength = new PyInt(length);

        return internalVirtualMemory.InvokeMethodAsTAndDispose<ulong[]>("read_at_offset", pyOffset, pyLength);
      });
    }

    public void Write(IEnumerable<ulong> data, string memoryName = null)
    {
      Invoke(() => 
      {
        var internalVirtualMemory = GetInternalVirtualMemory(memoryName);

        // Each ulong becomes a Python int in a list, so values above long.MaxValue still pass
        // whole.
        using var pyData = new PyList(data.Select(x => new PyInt(x)).ToArray());
        internalVirtualMemory.InvokeMethodAndDispose("write", pyData);
      });
    }

    public void WriteAtOffset(int offset, IEnumerable<ulong> data, string memoryName = null)
    {
      Invoke(() => 
      {
        var internalVirtualMemory = GetInternalVirtualMemory(memoryName);

        using var pyOffset = new PyInt(offset);
        using var pyData = new PyList(data.Select(x => new PyInt(x)).ToArray());
        internalVirtualMemory.InvokeMethodAndDispose("write_at_offset", pyOffset, pyData);
      });
    }

    public int GetRegisterCount(string memoryName = null)
    {
      return Invoke(() => 
      {
        PyObject internalVirtualMemory = GetInternalVirtualMemory(memoryName);
        // The count is Python's len of the selected memory.
        return internalVirtualMemory.InvokeMethodAsTAndDispose<int>("__len__");
      });
    }

    /// <summary>
    /// The offset at which the memory's first register sits.
    /// </summary>
    public int GetRegisterOffset(string memoryName = null)
    {
      return Invoke(() => GetInternalVirtualMemory(memoryName).GetAttrAsTAndDispose<int>("register_offset"));
    }

    private readonly string _deviceId;
    private readonly PythonEvent<VirtualMemory> _changedEvent;
  }
}
