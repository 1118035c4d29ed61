/*
 * One live device field: its identity and description, flags such as locked, read-only, active and
 * dirty, and its value in raw, typed and display forms. It also has options, limits and
 * violations; lock and violation methods change these, and events report the changes.
 */
namespace RICBox.Core;

using JaldeVia.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

public interface IDataFieldLive
{
    event EventHandler<PropertyChangedEventArgs>? PropertyChanged;
    event EventHandler? OptionsChanged;
    event EventHandler? LockChanged;
    event EventHandler ViolationsChanged;

    string DeviceId { get; }
    string CanonicalName { get; }
    string DisplayName { get; }
    string Description { get; }
    bool IsLocked { get; }
    bool IsReadOnly { get; }
    bool IsActive { get; }
    bool IsReserved { get; }
    bool IsCalculatedProperty { get; }
    bool IsDirty { get; }
    string Name { get; }
    string DefaultValue { get; }
    string Value { get; }
    string ValueDisplay { get; }
    /// <summary>
    /// ValueAsType, MinValue and MaxValue are untyped objects here; IBitSetLive redeclares them as
    /// BigInteger.
    /// </summary>
    object ValueAsType { get; }
    string ValueAsTypeDisplay { get; }
    string ValueAsTypeDisplayVerbose { get; }
    string ValueDisplayDetailed { get; }
    DataFieldValueType DataType { get; }
    string ValueOptionString { get; }
    IList<DataFieldOption> Options { get; }
    object MinValue { get; }
    object MaxValue { get; }
    string MinValueDisplay { get; }
    string MaxValueDisplay { get; }
    IList<IViolation> Violations { get; }
    string FunctionalArea { get; }

    void Lock();
    /// <summary>
    /// Takes an untyped value, matching ValueAsType.
    /// </summary>
    void SetAndLock(object value);
    void Unlock();
    /// <summary>
    /// The params arrays accept any number of violations, including none.
    /// </summary>
    void AddViolations(params IViolation[] violations);
    void RemoveViolations(params IViolation[] violations);
}
