/*
 * Wraps one Python violation. The constructor copies its data field's canonical name, message,
 * warning flag and type into properties, and violations compare by value.
 */
using JaldeVia.Core.Python;
using Python.Runtime;
using System;
using System.Collections.Generic;

#nullable enable

namespace RICBox.Core
{
  public class Violation : PythonObjectContainer, IViolation, IEquatable<Violation>
  {
    public string CanonicalName { get; private set; }
    public string Message { get; private set; }
    public ViolationType Type { get; private set; }
    public bool IsWarning { get; private set; }

    public Violation(PyObject pythonObject) : base(pythonObject)
    {
      Invoke(() => 
      {
        using var dataField = PythonObject.GetAttr("data_field");
        using var violationType = PythonObject.GetAttr("violation_type");
        // The enum's string form, such as ViolationTypes.critical, selects the ViolationType; any
        // other string throws InvalidOperationException.
        string violationString = violationType.ToString()!;

        CanonicalName = dataField.GetAttrAsTAndDispose<string>("canonical_name");
        Message = PythonObject.GetAttrAsTAndDispose<string>("message");
        IsWarning = PythonObject.GetAttrAsTAndDispose<bool>("is_warning");

        Type = violationString switch
        {
          "ViolationTypes.optimal" => ViolationType.Optimal,
          "ViolationTypes.specsheet" => ViolationType.SpecSheet,
          "ViolationTypes.critical" => ViolationType.Critical,
          _ => throw new InvalidOperationException($"Unknown violation type from python: {violationString}")
        };
      });
    }

    protected override void OnDispose()
    {
    }

    public override bool Equals(object? obj)
    {
      return Equals(obj as Violation);
    }

    /// <summary>
    /// Two violations are equal when CanonicalName, Message and Type match. IsWarning and the
    /// wrapped Python object are not compared, so ViolationCollector can remove a violation using a
    /// fresh wrapper of the same data.
    /// </summary>
    public bool Equals(Violation? other)
    {
      return !(other is null)
        && CanonicalName == other.CanonicalName
        && Message == other.Message
        && Type == other.Type;
    }

    public override int GetHashCode()
    {
      return HashCode.Combine(CanonicalName, Message, Type);
    }

    /// <summary>
    /// EqualityComparer handles nulls, so two nulls are equal and null never equals a violation.
    /// </summary>
    public static bool operator ==(Violation? left, Violation? right)
    {
      return EqualityComparer<Violation>.Default.Equals(left, right);
    }

    public static bool operator !=(Violation? left, Violation? right)
    {
      return !(left == right);
    }
  }
}
