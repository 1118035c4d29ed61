/*
 * Bindable view-model of one live field. It repeats the field's description, flags, limits and
 * value forms, and makes Value and ValueAsType settable. It adds flags for bit sets, metadata,
 * options, violations and validity, plus bindable option and violation collections and Refresh.
 */
namespace RICBox.Core.ViewModels;

using RICBox.Core.Events;
using JaldeVia.Core;
using JaldeVia.Core.Collections;
using JaldeVia.UI.Core;
using System.ComponentModel;

public interface IDataFieldLiveVM : INotifyPropertyChanged
{
    string CanonicalName { get; }
    string DisplayName { get; }
    string Description { get; }
    string FunctionalArea { get; }
    bool IsLocked { get; }
    bool IsReadOnly { get; }
    bool IsCalculatedProperty { get; }
    bool IsActive { get; }
    bool IsReserved { get; }
    bool IsDirty { get; }
    /// <summary>
    /// Limits and their display strings are nullable here, unlike in IDataFieldLive.
    /// </summary>
    object? MaxValue { get; }
    object? MinValue { get; }
    string? MinValueDisplay { get; }
    string? MaxValueDisplay { get; }
    string Name { get; }
    string DefaultValue { get; }
    string Value { get; set; }
    string ValueDisplay { get; }
    object ValueAsType { get; set; }
    string ValueAsTypeDisplay { get; }
    string ValueAsTypeDisplayVerbose { get; }
    string ValueDisplayDetailed { get; }
    string ValueOptionString { get; }
    DataFieldValueType DataType { get; }
    bool IsBitSet { get; }
    bool IsMetadata { get; }
    bool HasViolations { get; }
    bool IsAnyViolationAnError { get; }
    string FirstViolationSummary { get; }
    bool IsSingleBit { get; }
    bool HasOptions { get; }
    bool IsValueValid { get; }
    BindableCollection<DataFieldOption> Options { get; }
    BindableCollection<IViolationVM> Violations { get; }

    void SetAndLock(object value);
    void Lock();
    void Unlock();
    void Refresh();
}
