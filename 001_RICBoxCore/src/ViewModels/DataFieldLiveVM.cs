/*
 * Wraps a live data field for UI binding. The constructor stores the field, creates the option and
 * violation collections, subscribes to four field events, and calls the options and violations
 * handlers once to seed them. Most value properties read straight through to the field at call
 * time, and Refresh re-raises their change notifications. Option and violation updates are queued
 * on the UI dispatcher, and writes from the UI go to the field through SetAndLock. Cleanup must be
 * called to detach the four handlers that the constructor attached.
 */
using System.Diagnostics;
using System.Numerics;

using JaldeVia.Core;
using JaldeVia.Core.Collections;
using JaldeVia.UI.Core;

namespace RICBox.Core.ViewModels
{
    /// <summary>
    /// Defines the live data field view model. Wraps <see cref="IDataFieldLive"/> to enable ui-thread dispatch.
    /// </summary>
    [DebuggerDisplay("{CanonicalName}")]
    public abstract class DataFieldLiveVM : ViewModelBase, IDataFieldLiveVM
    {
        #region Private members

        private bool _hasOptions;
        /// <summary>
        /// Starts true, so the value counts as valid until CheckValueValidity first runs, which
        /// happens only inside Refresh.
        /// </summary>
        private bool _isValueValid = true;

        private bool _hasViolations;
        private bool _isAnyViolationAnError;
        private string _firstViolationSummary;

        #endregion

        #region Properties

        /// <summary>
        /// The original <see cref="IDataFieldLive"/> object from which this object is instantiated.
        /// </summary>
        protected IDataFieldLive Field { get; }

        /// <summary>
        /// Prevents updating <see cref="ValueAsType"/> when the option list is being updated.
        /// </summary>
        protected bool IsUpdatingOptionList { get; set; }

        #endregion

        /// <summary>
        /// Creates a new instance of the <see cref="DataFieldLiveVM"/> class.
        /// </summary>
        /// <param name="dataFieldLive">The original instance of <see cref="IDataFieldLive"/>.</param>
        public DataFieldLiveVM(IDataFieldLive dataFieldLive)
        {
            Field = dataFieldLive;
            // Both collections must exist before the two handlers below run, because the queued UI
            // work fills them.
            Options = new BindableCollection<DataFieldOption>();
            Violations = new BindableCollection<IViolationVM>();
            Field.PropertyChanged += DataFieldLive_PropertyChanged;
            Field.OptionsChanged += DataFieldLive_OptionsChanged;
            Field.LockChanged += DataFieldLive_LockChanged;
            Field.ViolationsChanged += Field_ViolationsChanged;
            // The handlers are called directly to load the current options and violations. Their
            // work is queued asynchronously, so Options, Violations and HasOptions may still be
            // empty when the constructor returns.
            DataFieldLive_OptionsChanged(this, EventArgs.Empty);
            Field_ViolationsChanged(this, EventArgs.Empty);
            // Computed once from DataType, MinValue and MaxValue; the property is get-only, so
            // later changes to the field's range are not picked up.
            IsSingleBit = CheckIfSingleBit(this);
            CanonicalName = Field.CanonicalName;
            DisplayName = Field.DisplayName;
            Name = Field.Name;
            IsReadOnly = Field.IsReadOnly;
        }

        /// <inheritdoc/>
        public override void Cleanup()
        {
            base.Cleanup();
            Field.PropertyChanged -= DataFieldLive_PropertyChanged;
            Field.OptionsChanged -= DataFieldLive_OptionsChanged;
            Field.LockChanged -= DataFieldLive_LockChanged;
            Field.ViolationsChanged -= Field_ViolationsChanged;
        }

        /// <summary>
        /// A Bool data type always counts as single-bit. Otherwise min and max must box the same
        /// integral type and equal exactly 0 and 1: (int 0, int 1) gives true, (int 0, int 2) gives
        /// false, and (int 0, long 1), nulls or floating types fall through to false.
        /// </summary>
        internal static bool CheckIfSingleBit(IDataFieldLiveVM vm)
        {
            if(vm.DataType == DataFieldValueType.Bool)
            {
                return true;
            }
            return (vm.MinValue, vm.MaxValue) switch
            {
                (int min, int max) => min == 0 && max == 1,
                (uint min, uint max) => min == 0u && max == 1u,
                (long min, long max) => min == 0L && max == 1L,
                (ulong min, ulong max) => min == 0ul && max == 1ul,
                (BigInteger min, BigInteger max) => min == 0 && max == 1,
                _ => false
            };
        }

        #region UI-thread dispatch handlers

        /// <summary>
        /// Only IsDirty is forwarded, and it is raised on whatever thread the field raised the
        /// event. Other field properties reach the UI only through Refresh.
        /// </summary>
        private void DataFieldLive_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(IsDirty):
                    RaisePropertyChanged(() => IsDirty);
                    break;
            }
        }

        private void DataFieldLive_OptionsChanged(object sender, EventArgs e)
        {
            // A null option list leaves the current Options untouched instead of clearing them.
            if (Field.Options == null)
            {
                return;
            }
            // The flag is held only while the list is cleared and refilled, so any ValueAsType
            // write triggered by that rebinding is dropped instead of reaching SetAndLock.
            // HasOptions is updated after the flag is reset.
            Ui.Dispatcher.RunOnUiAsync(() =>
            {
                IsUpdatingOptionList = true;
                Options.Clear();
                Options.AddRange(Field.Options);
                IsUpdatingOptionList = false;
                HasOptions = Options.Count > 0;
            });
        }

        /// <summary>
        /// A lock change re-checks validity and re-raises every value notification on the UI
        /// thread.
        /// </summary>
        private void DataFieldLive_LockChanged(object sender, EventArgs e)
        {
            Ui.Dispatcher.RunOnUiAsync(() =>
            {
                Refresh();
            });
        }

        /// <summary>
        /// A null violation list keeps the previous violations and summary flags.
        /// </summary>
        private void Field_ViolationsChanged(object sender, EventArgs e)
        {
            if(Field.Violations == null)
            {
                return;
            }

            Ui.Dispatcher.RunOnUiAsync(() =>
            {
                Violations.Clear();
                // Each field violation is wrapped in a new ViolationVM that refers back to this
                // view model.
                Violations.AddRange(Field.Violations.Select(x => new ViolationVM(x, this)));
                HasViolations = Violations.Any();
                FirstViolationSummary = Violations.FirstOrDefault()?.Message;
                // An error is any violation that is not a warning. For example, two warnings give
                // HasViolations true and IsAnyViolationAnError false, while one warning plus one
                // non-warning gives true for both.
                IsAnyViolationAnError = HasViolations && !Violations.All(x => x.IsWarning);
            });
        }

        #endregion

        /// <summary>
        /// Fields with options are valid only when some option's Value equals the current
        /// ValueAsType. Single-bit fields without options accept any bool. They accept a BigInteger
        /// only if it is 0 or 1 and no violation message contains "out of range", ignoring case.
        /// Any other runtime type, including int, counts as invalid. Fields matching neither case
        /// stay valid.
        /// </summary>
        private void CheckValueValidity()
        {
            bool valueValid = true;
            if (HasOptions)
            {
                valueValid = Options.Any(x => x.Value.Equals(ValueAsType));
            }
            else if (IsSingleBit)
            {
                valueValid = ValueAsType switch
                {
                    bool => true,
                    BigInteger i => (i.IsOne || i.IsZero) && !Violations.Any(x => x.Message.Contains("out of range", StringComparison.OrdinalIgnoreCase)),
                    null => false,
                    _ => false
                };
            }
            IsValueValid = valueValid;
        }

        /// <inheritdoc/>
        public virtual void Refresh()
        {
            // Validity is recomputed first so that the IsValueValid notification raised below
            // carries the new result.
            CheckValueValidity();
            RaisePropertyChanged(() => Value);
            RaisePropertyChanged(() => ValueDisplay);
            RaisePropertyChanged(() => ValueAsType);
            RaisePropertyChanged(() => ValueAsTypeDisplay);
            RaisePropertyChanged(() => ValueAsTypeDisplayVerbose);
            RaisePropertyChanged(() => ValueDisplayDetailed);
            RaisePropertyChanged(() => ValueOptionString);
            RaisePropertyChanged(() => DefaultValue);
            RaisePropertyChanged(() => IsLocked);
            RaisePropertyChanged(() => IsValueValid);
            RaisePropertyChanged(() => DisplayValueVerbose);
            RaisePropertyChanged(() => DisplayDefault);
        }

        #region IDataFieldLiveVM impl

        /// <inheritdoc/>
        public void SetAndLock(object value)
        {
            // Every write from this view model, including the Value and ValueAsType setters, ends
            // here and locks the field.
            Field.SetAndLock(value);
        }

        /// <inheritdoc/>
        public void Lock()
        {
            Field.Lock();
        }

        /// <inheritdoc/>
        public void Unlock()
        {
            Field.Unlock();
        }

        /// <inheritdoc/>
        public string CanonicalName { get; }

        /// <inheritdoc/>
        public string DisplayName { get; }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public string Description => Field.Description;

        /// <inheritdoc/>
        public string FunctionalArea => Field.FunctionalArea;

        /// <inheritdoc/>
        public string DefaultValue => Field.DefaultValue;

        /// <inheritdoc/>
        public string Value
        {
            get => Field.Value;
            set
            {
                // No local state changes here. The UI only sees the new value once the field
                // raises its events or Refresh runs.
                SetAndLock(value);
            }
        }

        /// <inheritdoc/>
        public string ValueDisplay => Field.ValueDisplay;

        /// <inheritdoc/>
        public object ValueAsType
        {
            get => Field.ValueAsType;
            set
            {
                // Set while the option list is being rebuilt; see DataFieldLive_OptionsChanged.
                if (IsUpdatingOptionList)
                {
                    return;
                }
                SetAndLock(value);
            }
        }

        /// <inheritdoc/>
        public string ValueAsTypeDisplay => Field.ValueAsTypeDisplay;

        /// <inheritdoc/>
        public string ValueAsTypeDisplayVerbose => Field.ValueAsTypeDisplayVerbose;

        /// <inheritdoc/>
        public string ValueDisplayDetailed => Field.ValueDisplayDetailed;

        /// <inheritdoc/>
        public string ValueOptionString => Field.ValueOptionString;

        /// <inheritdoc/>
        public DataFieldValueType DataType => Field.DataType;

        /// <inheritdoc/>
        public bool IsBitSet => Field is IBitSetLive;

        /// <inheritdoc/>
        public bool IsMetadata => Field is IMetadataLive;

        /// <inheritdoc/>
        public bool IsLocked => Field.IsLocked;

        /// <inheritdoc/>
        public bool IsReadOnly { get; }

        /// <inheritdoc/>
        public bool IsActive => Field.IsActive;

        /// <inheritdoc/>
        public bool IsReserved => Field.IsReserved;

        /// <inheritdoc/>
        public bool IsDirty => Field.IsDirty;

        /// <inheritdoc/>
        public bool IsCalculatedProperty => Field.IsCalculatedProperty;

        /// <inheritdoc/>
        public bool HasViolations
        {
            // Written only by the violations handler on the UI thread; the same holds for the next
            // two properties.
            get => _hasViolations;
            private set => Set(ref _hasViolations, value);
        }

        /// <inheritdoc/>
        public bool IsAnyViolationAnError
        {
            get => _isAnyViolationAnError;
            private set => Set(ref _isAnyViolationAnError, value);
        }

        /// <inheritdoc/>
        public string FirstViolationSummary
        {
            get => _firstViolationSummary;
            private set => Set(ref _firstViolationSummary, value);
        }

        /// <inheritdoc/>
        public object MinValue => Field.MinValue;

        /// <inheritdoc/>
        public object MaxValue => Field.MaxValue;

        /// <inheritdoc/>
        public string MinValueDisplay => Field.MinValueDisplay;

        /// <inheritdoc/>
        public string MaxValueDisplay => Field.MaxValueDisplay;

        /// <inheritdoc/>
        public BindableCollection<DataFieldOption> Options { get; }

        /// <inheritdoc/>
        public BindableCollection<IViolationVM> Violations { get; }

        /// <inheritdoc/>
        public bool IsSingleBit { get; }

        /// <inheritdoc/>
        public bool HasOptions
        {
            // Written only after the option list has been refilled, so it stays false until the
            // first non-empty list arrives.
            get => _hasOptions;
            private set => Set(ref _hasOptions, value);
        }

        /// <inheritdoc/>
        public bool IsValueValid
        {
            // Written only by CheckValueValidity.
            get => _isValueValid;
            private set => Set(ref _isValueValid, value);
        }

        /// <inheritdoc/>
        public bool DisplayValueVerbose => ValueAsTypeDisplayVerbose != ValueDisplayDetailed;

        /// <inheritdoc/>
        public bool DisplayDefault => DefaultValue != ValueDisplayDetailed;

        #endregion
    }
}
