/*
 * Wraps a Python register map. The constructor copies its bytes per register, endianness and
 * offset lookup into a C# table once, so FindAtOffset answers from that table without touching
 * Python. Match and FindRegister call into the Python object on each use, and every Python access
 * runs inside the base class's Invoke.
 */
using JaldeVia.Core;
using JaldeVia.Core.Python;
using Python.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace RICBox.Core
{

  public class RegisterMap : PythonObjectContainer, IRegisterMap
  {
    /// <summary>
    /// Key in OffsetToCanonicalNameLUT for the memory whose Python key converts to a null string;
    /// FindAtOffset maps a null memoryName to it too.
    /// </summary>
    private string _defaultKeyName = "$default$";

    public int BytesPerRegister { get; private set; }
    public bool IsLittleEndian { get; private set; }
    /// <summary>
    /// Maps memory name, then register offset, to the canonical names at that offset; for example,
    /// two registers at offset 16 in the unnamed memory give ["$default$"][16] holding both names.
    /// </summary>
    public IDictionary<string, IDictionary<int, IReadOnlyList<string>>> OffsetToCanonicalNameLUT { get; private set; }

    public RegisterMap(PyObject pythonObject) : base(pythonObject)
    {
      Invoke(() => 
      {
        BytesPerRegister = pythonObject.GetAttrAsTAndDispose<int>("bytes_per_register");
        IsLittleEndian = PythonObject.GetAttrAsTAndDispose<bool>("little_endian");
        OffsetToCanonicalNameLUT = new Dictionary<string, IDictionary<int, IReadOnlyList<string>>>();
        using var _offsetLookup = pythonObject.GetAttr("_offset_lookup");
        using var itemsCaller = _offsetLookup.InvokeMethod("items");
        foreach(PyObject itemObj in itemsCaller)
        {
          using var item = new PyTuple(itemObj);
          string memoryName = item[0].As<string>() ?? _defaultKeyName;

          OffsetToCanonicalNameLUT[memoryName] = new Dictionary<int, IReadOnlyList<string>>();
          using var nameListings = item[1].InvokeMethod("items");
          foreach(PyObject listingObj in nameListings)
          {
            var registersAtOffset = new List<string>();
            using var listing = new PyTuple(listingObj);
            int offset = listing[0].As<int>();
            // One offset can hold several register objects, and their canonical names are kept in
            // the order the Python iterator yields them.
            using var registers = PyIter.GetIter(listing[1]);
            foreach(var registerObj in registers)
            {
              registersAtOffset.Add(registerObj.GetAttrAsTAndDispose<string>("canonical_name"));
            }

            OffsetToCanonicalNameLUT[memoryName][offset] = registersAtOffset;
          }
        }
      });
    }

    public IReadOnlyList<string> Match(string searchTerm)
    {
      List<string>? matches = null;
      Invoke(() => 
      {
        using var pyName = new PyString(searchTerm);
        using var results = PythonObject.InvokeMethod("match", pyName);
        matches = results.AsEnumerable<string>().ToList();
      });

      // matches is set inside the callback, and the null-forgiving return assumes Invoke has run
      // it by this point.
      return matches!;
    }

    public IReadOnlyList<string> FindAtOffset(int offset, string? memoryName = null)
    {
      memoryName ??= _defaultKeyName;

      if (OffsetToCanonicalNameLUT.TryGetValue(memoryName, out var memOffsetLut)
        && memOffsetLut.TryGetValue(offset, out var canonicalNames))
      {
        return canonicalNames;
      }

      // An unknown memory or an offset with no registers gives an empty list, never null.
      return Array.Empty<string>();
    }

    public IRegister? FindRegister(string name)
    {
      IRegister? register = null;
      Invoke(() =>
      {
        using var pyName = new PyString(name);
        var findRegisterResponse = PythonObject.InvokeMethod("find_register", pyName);

        // A Python None means no such register, so the response is disposed and null returned;
        // otherwise the response goes to the new Register and is not disposed here.
        if (!findRegisterResponse.IsNone())
        {
          register = new Register(findRegisterResponse);
        }
        else
        {
          findRegisterResponse.Dispose();
        }
      });
      return register;
    }
  }
}
