/*
 * Wraps a Python diff manager. Every public method and property runs its Python call inside the
 * container's Invoke and converts the returned Python sequence, item by item, into Diff or
 * BitSetDiff objects. The three Query overloads differ only in the search key they hand to the
 * Python query method, and all of them share DoQuery. A PythonEvent subscribed to diffs_changed
 * raises DiffsChanged with freshly read register and bit-set diffs. A null memtype is passed to
 * Python as None throughout.
 */
using System.Collections.Generic;
using JaldeVia.Core.Python;
using Python.Runtime;

namespace RICBox.Core
{
    public class DiffManager : PythonObjectContainer, IDiffManager
    {
        /// <summary>
        /// Bridge for the Python diffs_changed signal; OnDispose releases it after the base
        /// disposal.
        /// </summary>
        private readonly PythonEvent<DiffManager> _diffsChangedEvent;

        public event EventHandler<DiffsChangedEventArgs>? DiffsChanged;

        public DiffManager(PyObject pythonObject) : base(pythonObject)
        {
            // The lambda binding makes each Python diffs_changed notification call OnDiffsChanged
            // on this instance.
            _diffsChangedEvent = new PythonEvent<DiffManager>(this, x => x.OnDiffsChanged(), "diffs_changed");
        }

        private void OnDiffsChanged()
        {
            // Both lists are read when the event fires, with no memtype filter, so handlers
            // receive a snapshot and do not need to query back.
            DiffsChanged?.Invoke(this, new DiffsChangedEventArgs(AllDiffs, GetBitsetDiffs()));
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _diffsChangedEvent.Dispose();
        }

        private static IReadOnlyList<Diff> CreateDiffsFromPyObject(PyObject pyObj)
        {
            List<Diff> diffs = new();
            // Order follows the Python iterable; an empty sequence gives an empty list.
            foreach (PyObject item in pyObj)
                diffs.Add(Diff.FromPyObject(item));
            return diffs;
        }

        /// <summary>
        /// Not wrapped in Invoke itself; each Query overload calls it from inside its own Invoke.
        /// </summary>
        private IReadOnlyList<Diff> DoQuery(PyObject search, string? memtype = null)
        {
            using var safeMemType = memtype == null ? Runtime.None : new PyString(memtype);
            using var pyDiffs = PythonObject.InvokeMethod("query", search, safeMemType);
            return CreateDiffsFromPyObject(pyDiffs);
        }


        /// <summary>
        /// The register diffs followed by the bit-set diffs.
        /// </summary>
        public IReadOnlyList<IDiff> GetDiffs(string? memtype = null)
        {
            return Invoke(() =>
            {
                using var safeMemType = memtype == null ? Runtime.None : new PyString(memtype);
                using var pyDiffs = PythonObject.InvokeMethod("get_diffs", safeMemType);
                // GetBitsetDiffs gets the same memtype, so both halves use one filter.
                return CreateDiffsFromPyObject(pyDiffs).Concat<IDiff>(GetBitsetDiffs(memtype)).ToList();
            });
        }
        public IReadOnlyList<BitSetDiff> GetBitsetDiffs(string? memtype = null)
        {
            return Invoke(() =>
            {
                List<BitSetDiff> bitsetDiffs = new();
                using var safeMemType = memtype == null ? Runtime.None : new PyString(memtype);
                using var pyObj = PythonObject.InvokeMethod("get_bitset_diffs", safeMemType);
                foreach (PyObject item in pyObj)
                    bitsetDiffs.Add(BitSetDiff.FromPyObject(item));
                return bitsetDiffs;
            });
        }

        public IReadOnlyList<Diff> Query(string canonicalName, string? memtype = null)
        {
            return Invoke(() =>
            {
                using var search = new PyString(canonicalName);
                return DoQuery(search, memtype);
            });
        }

        public IReadOnlyList<Diff> Query(int offset, string? memtype = null)
        {
            return Invoke(() =>
            {
                using var search = new PyInt(offset);
                return DoQuery(search, memtype);
            });
        }

        /// <summary>
        /// The search key is the bitset's existing Python object, so unlike the other overloads
        /// nothing is created or disposed here.
        /// </summary>
        public IReadOnlyList<Diff> Query(BitSetLive bitset, string? memtype = null)
        {
            return Invoke(() =>
            {
                return DoQuery(bitset.PythonObject, memtype);
            });
        }

        public void ReadAndTrack()
        {
            Invoke(() =>
            {
                PythonObject.InvokeMethodAndDispose("read_and_track");
            });
        }

        public void Sync()
        {
            Invoke(() =>
            {
                PythonObject.InvokeMethodAndDispose("sync");
            });
        }

        /// <summary>
        /// Read from Python on every access and never cached, as is TrackingChanges.
        /// </summary>
        public bool Synchronized => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<bool>("synchronized");
        });

        public bool TrackingChanges => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<bool>("tracking_changes");
        });

        public IReadOnlyList<Diff> AllDiffs => Invoke(() =>
        {
            using var pyDiffs = PythonObject.GetAttr("all_diffs");
            return CreateDiffsFromPyObject(pyDiffs);
        });
    }
}
