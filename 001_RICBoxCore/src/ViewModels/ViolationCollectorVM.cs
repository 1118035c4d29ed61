/*
 * Keeps an observable list of violation view-models in step with a violation collector. Each
 * change is queued to the UI dispatcher, which adds or removes wrappers matched to fields through
 * the canonical-name map, then sorts errors ahead of warnings. Cleanup unsubscribes and cleans up
 * wrappers that support it.
 */
using JaldeVia.Core;
using JaldeVia.UI.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RICBox.Core.ViewModels;

public class ViolationCollectorVM : ViewModelBase, IViolationCollectorVM
{
    private readonly IViolationCollector _collector;
    private readonly IDictionary<string, IDataFieldLiveVM> _dataFieldMap;

    public ObservableCollection<IViolationVM> Violations { get; } = [];

    public ViolationCollectorVM(IViolationCollector violationCollector, IDictionary<string, IDataFieldLiveVM> dataFieldMap)
    {
        _collector = violationCollector;
        _collector.CollectionChanged += OnViolationCollector_CollectionChanged;
        _dataFieldMap = dataFieldMap;
        // Violations already present at start are shown the same way as later ones.
        OnViolationCollector_CollectionChanged(_collector, new ViolationCollectionChangedEventArgs(_collector.Violations.ToList(), []));
    }

    public override void Cleanup()
    {
        base.Cleanup();

        _collector.CollectionChanged -= OnViolationCollector_CollectionChanged;

        foreach (var v in Violations.OfType<ICleanup>())
            v.Cleanup();
    }

    private void OnViolationCollector_CollectionChanged(object? sender, ViolationCollectionChangedEventArgs e)
    {
        // Edits run later on the UI dispatcher, not inside this call, including for the
        // constructor's initial call.
        Ui.Dispatcher.RunOnUiAsync(() =>
        {
            // Handle new
            foreach (var violation in e.Added)
            {
                // Find the corresponding datafield
                if (_dataFieldMap.TryGetValue(violation.CanonicalName, out var df))
                {
                    Violations.Add(new ViolationVM(violation, df));
                }
            }

            // Handle removed
            foreach (var violation in e.Removed)
            {
                if (_dataFieldMap.TryGetValue(violation.CanonicalName, out var df))
                {
                    // A fresh wrapper finds the stored one because ViolationVM equality compares
                    // only the wrapped violation.
                    Violations.Remove(new ViolationVM(violation, df));
                }
            }

            // Re-sort the collection
            SortViolationsBySeverity(Violations);
        });
    }

    private static void SortViolationsBySeverity(ObservableCollection<IViolationVM> violations)
    {
        // OrderBy is stable and false sorts before true, so errors come first and each severity
        // keeps its order.
        var sorted = violations.OrderBy(x => x.IsWarning).ToList();

        // Given [warning A, error B, warning C], sorted is [B, A, C]; at i=0 B moves from index 1
        // to 0, and then A and C already sit at 1 and 2.
        for (int i = 0; i < sorted.Count; i++)
            violations.Move(violations.IndexOf(sorted[i]), i);
    }
}
