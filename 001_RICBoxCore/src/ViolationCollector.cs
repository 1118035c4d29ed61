/*
 * Keeps a C# list that mirrors a Python violation collection. The constructor loads the violations
 * already present, then subscribes to the Python collection_changed event. That event's handler
 * updates the list and raises CollectionChanged with what was added and removed.
 */
using JaldeVia.Core.Python;
using Python.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

#nullable enable

namespace RICBox.Core
{
  public class ViolationCollector : PythonObjectContainer, IViolationCollector
  {
    public IList<IViolation> Violations { get; }

    public event EventHandler<ViolationCollectionChangedEventArgs>? CollectionChanged;

    public ViolationCollector(PyObject pythonObject)
      : base(pythonObject)
    {
      Violations = new List<IViolation>();
      GetExistingViolations();
      _violationCollectionChangedEvent = new PythonEvent<ViolationCollector>(this, x => x.OnViolationCollectionChanged(null!, null!), "collection_changed");
    }

    protected override void OnDispose()
    {
      base.OnDispose();

      _violationCollectionChangedEvent.Dispose();
      // Each held violation that is disposable is disposed after the Python subscription is
      // released.
      foreach(var violation in Violations)
      {
        (violation as IDisposable)?.Dispose();
      }
    }

    private void OnViolationCollectionChanged(PyObject added, PyObject removed)
    {
      List<IViolation> addedViolations = new List<IViolation>();
      List<IViolation> removedViolations = new List<IViolation>();
      Invoke(() => 
      {
        // Parse out any added or removed violations
        foreach (var violation in added.AsEnumerable<PyObject>())
        {
          var v = new Violation(violation);
          addedViolations.Add(v);
          Violations.Add(v);
        }

        foreach (var violation in removed.AsEnumerable<PyObject>())
        {
          var v = new Violation(violation);
          removedViolations.Add(v);
          // Removal uses Violation equality on name, message and type and drops the first match; a
          // violation with no match is still reported as removed.
          Violations.Remove(v);
        }
      });

      // Notify subscribers what has changed
      CollectionChanged?.Invoke(this, new ViolationCollectionChangedEventArgs(addedViolations, removedViolations));
    }

    private void GetExistingViolations()
    {
      Invoke(() => 
      {
        // Load the violations that are already present
        foreach (var violation in PythonObject.AsEnumerable<PyObject>())
        {
          Violations.Add(new Violation(violation));
        }
      });
    }

    private readonly PythonEvent<ViolationCollector> _violationCollectionChangedEvent;
  }
}
