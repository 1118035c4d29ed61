using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Python.Runtime;
using JaldeVia.Core.Python;
using System.Numerics;

namespace RICBox.Core
{
    /// <summary>
    /// A data field live resembles an instance of a data field belonging to a device and contains usecase relevant information as the current live value or the default value.
    /// </summary>
    public abstract class DataFieldLive : PythonObjectContainer, IDataFieldLive, IEquatable<DataFieldLive>
    {
        #region Constructor

        /// <summary>
        /// Reads the values that never change for the life of the field once, in a single Python
        /// call, so later reads of these properties need no trip into Python.
        /// </summary>
        public DataFieldLive(PyObject pythonObject) : base(pythonObject)
        {
            // Retrieve static properties
            Invoke(() =>
            {
                // Equality and hashing use CanonicalName, so it must be set here before the object
                // is put in any set or used as a dictionary key.
                CanonicalName = PythonObject.GetAttrAsTAndDispose<string>("canonical_name");
                DisplayName = PythonObject.GetAttrAsTAndDispose<string>("display_name");
                Name = PythonObject.GetAttrAsTAndDispose<string>("name");
                // IsDirty is cached instead of being read live; OnPropertyChanged is what keeps
                // this copy up to date with Python.
                IsDirty = PythonObject.GetAttrAsTAndDispose<bool>("is_dirty");
                DeviceId = PythonObject.GetAttrAsTAndDispose<string>("device_id");
                using (var definition = PythonObject.GetAttr("definition"))
                {
                    DataType = (DataFieldValueType)definition.GetAttrAsTAndDispose<int>("data_type");
                    IsReserved = definition.GetAttrAsTAndDispose<bool>("reserved");
                    // Older definitions may not have "calculated_property"; when it is absent
                    // IsCalculatedProperty stays false.
                    if (definition.HasAttr("calculated_property"))
                        IsCalculatedProperty = definition.GetAttrAsTAndDispose<bool>("calculated_property");
                }
            });

            // Init empty list
            Violations = new List<IViolation>();

            // Create events
            _propertyChangedEvent = new(this, x => x.OnPropertyChanged(null, null), "property_changed");
            // Unlike the other two events, this one passes GetOptions, so it is bound to the
            // "options" object rather than to the data field itself.
            _optionsChangedEvent = new(this, x => x.OnOptionsChanged(), "options_changed", GetOptions);
            _lockChangedEvent = new(this, x => x.OnLockChanged(null), "lock_changed");
        }

        #endregion
        #region Inherited Members

        /// <summary>
        /// A <see langword="static"/> method that creates an instance of the derived type from a Python DataFieldLive object.
        /// </summary>
        /// <param name="pythonDataFieldLive"> The Python DataFieldLive object to create the instance from </param>
        /// <returns> An instance of a DataFieldLive type derived from the type of Python DataFieldLive object</returns>
        public static IDataFieldLive FromPython(PyObject pythonDataFieldLive)
        {
            // Get data field class name
            var className = PyEnvironment.Current.Invoke(_ =>
            {
                // The Python class name has to match a C# class name exactly, because the switch
                // below compares it with nameof(...).
                return pythonDataFieldLive.ClassName();
            });

            // Figure out what type we need to create: only metadata and bit set are allowed
            return className switch
            {
                nameof(MetadataLive) => new MetadataLive(pythonDataFieldLive),
                nameof(BitSetLive) => new BitSetLive(pythonDataFieldLive),
                _ => throw new Exception($"Unknown data field class type {className}")
            };
        }

        /// <summary>
        /// Dispose all events
        /// </summary>
        protected override void OnDispose()
        {
            // Each event is bound to a Python signal, so it must be disposed along with this
            // wrapper.
            _propertyChangedEvent.Dispose();
            _optionsChangedEvent.Dispose();
            _lockChangedEvent.Dispose();
        }


        private readonly PythonEvent<DataFieldLive> _propertyChangedEvent;
        /// <summary>
        /// The constructor registers this handler with null arguments; the Python signal is
        /// expected to supply dataFieldLive and args (name, ?, new value) when it fires.
        /// </summary>
        private void OnPropertyChanged(PyObject dataFieldLive, PyObject args)
        {
            // Only generate an event if the data got updates is relevant to the UI

            string? canonicalName = null;
            string? propertyName = null;
            var changed = false;
            // Every read of Python objects here runs inside Invoke; the .NET event is raised only
            // after Invoke returns.
            Invoke(() =>
            {
                canonicalName = dataFieldLive.GetAttrAsTAndDispose<string>("canonical_name");
                // args[0] is the Python property name, and args[2] is taken as its new value.
                propertyName = args[0].As<string>();

                // This property does not have a direct equivalence between Python and C#
                if (propertyName == "is_dirty")
                {
                    // Only "is_dirty" is handled; changes to any other property raise no C# event.
                    var isDirty = args[2].As<bool>();
                    if (IsDirty != isDirty)
                    {
                        IsDirty = isDirty;
                        changed = true;
                        // The Python name is changed to the C# property name so that WPF-style
                        // bindings on "IsDirty" get refreshed.
                        propertyName = "IsDirty";
                    }
                }
            });

            // Only dispatch an event if the value changed
            if (changed)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <inheritdoc/>
        public event EventHandler<PropertyChangedEventArgs?>? PropertyChanged;

        private readonly PythonEvent<DataFieldLive> _optionsChangedEvent;
        private void OnOptionsChanged()
        {
            // Gives no details; listeners are expected to read Options again.
            OptionsChanged?.Invoke(this, EventArgs.Empty);
        }
        PyObject? GetOptions()
        {
            return PythonObject.GetAttr("options");
        }

        /// <inheritdoc/>
        public event EventHandler? OptionsChanged;

        private readonly PythonEvent<DataFieldLive> _lockChangedEvent;
        private void OnLockChanged(PyObject? sender)
        {
            LockChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc/>
        public event EventHandler? LockChanged;

        #endregion

        #region Helper Methods

        /// <summary>
        /// Reads one attribute and converts it using DataType. The caller must already be on the
        /// Python thread or inside Invoke, because the attribute is read directly here.
        /// </summary>
        internal static object? ConvertFromPythonType(PyObject datafield, DataFieldValueType dataType, string attribute)
        {
            if (PyEnvironment.Current is null)
                throw new InvalidOperationException("ConvertFromPythonType function requires Python");

            using var pyobj = datafield.GetAttr(attribute);
            return ConvertFromDataFieldDataType(pyobj, dataType);
        }

        internal static object? ConvertFromDataFieldDataType(PyObject pyObject, DataFieldValueType dataType)
        {
            if (PyEnvironment.Current is null)
                throw new InvalidOperationException("ConvertFromDataFieldDataType function requires Python");

            // Python None becomes null for every known type; an unknown type throws even when the
            // value is None.
            if (pyObject.IsNone())
            {
                return dataType switch
                {
                    DataFieldValueType.UnsignedInt => null,
                    DataFieldValueType.SignedInt => null,
                    DataFieldValueType.String => null,
                    DataFieldValueType.Decimal => null,
                    DataFieldValueType.Bool => null,
                    DataFieldValueType.Frequency => null,
                    DataFieldValueType.Time => null,
                    _ => throw new InvalidOperationException("Unknown data field live data type"),
                };
            }

            // Integers become BigInteger, so values wider than 64 bits keep every digit. Frequency
            // and Time are turned into display strings, not numbers.
            return dataType switch
            {
                DataFieldValueType.UnsignedInt => pyObject.As<BigInteger?>(),
                DataFieldValueType.SignedInt => pyObject.As<BigInteger?>(),
                DataFieldValueType.String => pyObject.As<string>(),
                DataFieldValueType.Decimal => pyObject.As<double?>(),
                DataFieldValueType.Bool => pyObject.As<bool?>(),
                DataFieldValueType.Frequency => pyObject.InvokeMethodAsTAndDispose<string>("display"),
                DataFieldValueType.Time => pyObject.InvokeMethodAsTAndDispose<string>("display"),
                _ => throw new InvalidOperationException("Unknown data field live data type"),
            };
        }

        #endregion

        #region Public Members

        /// <inheritdoc/>
        public string DeviceId { get; private set; }

        /// <inheritdoc/>
        public string CanonicalName { get; private set; }

        /// <inheritdoc/>
        public string DisplayName { get; private set; }

        /// <inheritdoc/>
        public string Name { get; private set; }

        /// <inheritdoc/>
        public string Description => Invoke(() =>
        {
            using var definition = PythonObject.GetAttr("definition");
            return definition.GetAttrAsTAndDispose<string>("description");
        });

        /// <inheritdoc/>
        public string FunctionalArea => Invoke(() =>
        {
            using var definition = PythonObject.GetAttr("definition");
            return definition.GetAttrAsTAndDispose<string>("functional_area");
        });

        /// <inheritdoc/>
        public string DefaultValue => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("default_value_display");
        });

        /// <inheritdoc/>
        public string Value => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("value_display");
        });

        /// <inheritdoc/>
        public string ValueDisplay => Value;

        /// <inheritdoc/>
        public object? ValueAsType => Invoke(() =>
        {
            return ConvertFromPythonType(PythonObject, DataType, "value_as_type");
        });

        /// <inheritdoc/>
        public string ValueAsTypeDisplay => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("value_as_type_display");
        });

        /// <inheritdoc/>
        public string ValueAsTypeDisplayVerbose => Invoke(() =>
        {
            // Uses the verbose display when the Python object has it, and otherwise falls back to
            // the normal display.
            return PythonObject.HasAttr("value_as_type_display_verbose") ? PythonObject.GetAttrAsTAndDispose<string>("value_as_type_display_verbose") : PythonObject.GetAttrAsTAndDispose<string>("value_as_type_display");
        });

        /// <inheritdoc/>
        public string ValueDisplayDetailed => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("value_display_detailed");
        });

        /// <inheritdoc/>
        public string ValueOptionString => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("value_option_string");
        });

        /// <inheritdoc/>
        public bool IsLocked => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<bool>("is_locked");
        });

        /// <inheritdoc/>
        public bool IsReadOnly => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<bool>("is_readonly");
        });

        /// <inheritdoc/>
        public bool IsActive => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<bool>("is_active");
        });

        /// <inheritdoc/>
        public bool IsReserved { get; private set; }

        /// <inheritdoc/>
        public bool IsCalculatedProperty { get; private set; }

        /// <inheritdoc/>
        public bool IsDirty { get; private set; }

        /// <inheritdoc/>
        public object? MinValue => Invoke(() =>
        {
            // Uses the same type rules as ValueAsType, so this can be null, BigInteger, double,
            // bool or string.
            return ConvertFromPythonType(PythonObject, DataType, "min_value_as_type");
        });

        /// <inheritdoc/>
        public object? MaxValue => Invoke(() =>
        {
            return ConvertFromPythonType(PythonObject, DataType, "max_value_as_type");
        });

        /// <inheritdoc/>
        public string MinValueDisplay => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("min_value_display");
        });

        /// <inheritdoc/>
        public string MaxValueDisplay => Invoke(() =>
        {
            return PythonObject.GetAttrAsTAndDispose<string>("max_value_display");
        });

        /// <inheritdoc/>
        public DataFieldValueType DataType { get; private set; }

        /// <inheritdoc/>
        public IList<DataFieldOption> Options => Invoke(() =>
        {
            // Builds a new list on every get, so changing the returned list has no effect on the
            // Python options.
            var optionsList = new List<DataFieldOption>();

            using var options = PythonObject.GetAttr("options");
            using var list = options.InvokeMethod("items");
            foreach (var obj in list)
            {
                // Each item is a (value, display) pair; the value is converted with the field's
                // DataType.
                using var tuple = PyTuple.AsTuple(obj);
                optionsList.Add(new DataFieldOption()
                {
                    Value = ConvertFromDataFieldDataType(tuple[0], DataType),
                    Display = tuple[1].As<string>()
                });
            }

            return optionsList;
        });

        /// <inheritdoc/>
        public IList<IViolation> Violations { get; }

        /// <summary>
        /// Determine whether the specified <see langword="object"/> is equal to the current <see cref="DataFieldLive"/> by comparing their CanonicalName properties.
        /// </summary>
        /// <param name="obj"> The <see cref="DataFieldLive"/> to compare.</param>
        /// <returns> <see langword="true"/> if the two <see cref="DataFieldLive"/> have the same CanonicallyName; otherwise <see langword="false"/></returns>
        public override bool Equals(object? obj)
        {
            return Equals(obj as DataFieldLive);
        }

        /// <inheritdoc/>
        public bool Equals(DataFieldLive? other)
        {
            // Compares by canonical name only. Two wrappers around different Python objects with
            // the same name count as equal.
            return other is not null && CanonicalName == other.CanonicalName;
        }

        /// <summary>
        /// Creates a hash code for a <see cref="DataFieldLive"/> object.
        /// </summary>
        /// <returns> A hash code.</returns>
        public override int GetHashCode()
        {
            // Must stay consistent with Equals, so only CanonicalName is hashed.
            return HashCode.Combine(CanonicalName);
        }

        /// <summary>
        /// Determine whether two <see cref="DataFieldLive"/> objects are the same by comparing their CanonicalName properties.
        /// </summary>
        /// <param name="left"> The first <see cref="DataFieldLive"/> to compare.</param>
        /// <param name="right"> The second <see cref="DataFieldLive"/> to compare.</param>
        /// <returns> <see langword="true"/> if the two <see cref="DataFieldLive"/> have the same CanonicallyName; otherwise <see langword="false"/></returns>
        public static bool operator ==(DataFieldLive left, DataFieldLive right)
        {
            return EqualityComparer<DataFieldLive>.Default.Equals(left, right);
        }

        /// <summary>
        /// Determine whether two <see cref="DataFieldLive"/> objects are different by comparing their CanonicalName properties.
        /// </summary>
        /// <param name="left"> The first <see cref="DataFieldLive"/> to compare.</param>
        /// <param name="right"> The second <see cref="DataFieldLive"/> to compare.</param>
        /// <returns> <see langword="true"/> if the two <see cref="DataFieldLive"/> have different CanonicallyName; otherwise <see langword="false"/></returns>
        public static bool operator !=(DataFieldLive left, DataFieldLive right)
        {
            return !(left == right);
        }

        /// <inheritdoc/>
        public void Lock() => Invoke(() =>
        {
            PythonObject.InvokeMethodAndDispose("lock");
        });

        /// <inheritdoc/>
        public void Unlock() => Invoke(() =>
        {
            PythonObject.InvokeMethodAndDispose("unlock");
        });

        /// <inheritdoc/>
        public void SetAndLock(object? value) => Invoke(() =>
        {
            // A null value is sent to Python as None.
            using var arg1 = value is null ? Runtime.None : value.ToPython();
            PythonObject.InvokeMethodAndDispose("set_and_lock", arg1);
        });

        /// <inheritdoc/>
        public event EventHandler? ViolationsChanged;

        /// <inheritdoc/>
        public void AddViolations(params IViolation[] violations)
        {
            foreach (var violation in violations)
                Violations.Add(violation);

            // Raises no event for an empty call.
            if (violations.Length > 0)
                ViolationsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc/>
        public void RemoveViolations(params IViolation[] violations)
        {
            // Counts only violations that were actually removed, so unknown violations do not
            // cause a spurious event.
            var count = 0;
            foreach (var violation in violations)
                if (Violations.Remove(violation))
                    count++;

            if (count > 0)
                ViolationsChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
