/*
 * Wraps a Python bit-set object for .NET callers. The constructor copies the fixed definition
 * attributes once: the reset value, location, offset, register name, and the parent register's
 * offset and length. IsActive is read from and written to the Python object on every access.
 * Changes to is_active in Python surface as the IsActiveChanged event. HasDiff and DUTValue are
 * local state, set only by SetDiff and ClearDiff.
 */
using System;
using System.Numerics;
using Python.Runtime;
using JaldeVia.Core.Python;

namespace RICBox.Core
{
    public class BitSetLive : DataFieldLive, IBitSetLive
    {
        private readonly PythonEvent<BitSetLive> _isActiveChangedEvent;

        public event EventHandler IsActiveChanged;

        public BitSetLive(PyObject pythonObject) : base(pythonObject)
        {

            Invoke(() =>
            {
                // The definition object is disposed when the block ends, and each
                // GetAttrAsTAndDispose call releases its own attribute reference after converting
                // it.
                using (var pyDefinition = PythonObject.GetAttr("definition"))
                {
                    Reset = pyDefinition.GetAttrAsTAndDispose<BigInteger>("reset");
                    Location = pyDefinition.GetAttrAsTAndDispose<string>("location");
                    Offset = pyDefinition.GetAttrAsTAndDispose<int>("offset");
                    RegisterCanonicalName = pyDefinition.GetAttrAsTAndDispose<string>("register_canonical_name");
                    RegisterOffset = pyDefinition.GetAttrAsTAndDispose<int>("parent_offset");
                    RegisterLength = pyDefinition.GetAttrAsTAndDispose<int>("parent_length");
                }
            });

            // Connects OnIsActiveChanged to the Python object's is_active_changed event; OnDispose
            // releases this subscription.
            _isActiveChangedEvent = new PythonEvent<BitSetLive>(this, x => x.OnIsActiveChanged(default, default), "is_active_changed");
        }

        private void OnIsActiveChanged(PyObject bitsetlive, PyObject newValue)
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            _isActiveChangedEvent.Dispose();
        }

        /// <summary>
        /// These hide the base members so the values come out typed as BigInteger, converted again
        /// on each read.
        /// </summary>
        public new BigInteger ValueAsType => base.ValueAsType.As<BigInteger>();
        public new BigInteger MinValue => base.MinValue.As<BigInteger>();
        public new BigInteger MaxValue => base.MaxValue.As<BigInteger>();

        public bool IsActive
        {
            get => Invoke(() => PythonObject.GetAttrAsTAndDispose<bool>("is_active"));
            set => Invoke(() => PythonObject.SetAttr("is_active", value.ToPython()));
        }
        public BigInteger Reset { get; private set; }
        public string Location { get; private set; }
        public int Offset { get; private set; }
        public string RegisterCanonicalName { get; private set; }
        public bool HasDiff { get; private set; }
        public BigInteger DUTValue { get; private set; }
        public int RegisterOffset { get; private set; }
        public int RegisterLength { get; private set; }

        public void SetDiff(BitSetDiff diff)
        {
            HasDiff = true;
            DUTValue = diff.DutValue;
        }
        public void ClearDiff()
        {
            HasDiff = false;
            // With no diff, the DUT value is set to the current field value, so readers can use
            // DUTValue whatever HasDiff says.
            DUTValue = ValueAsType;
        }

    }
}
