/*
 * Wraps one violation with its field's view-model and passes through the message, type and warning
 * flag. Equality and hashing use only the wrapped violation, so two wrappers of the same violation
 * match even when their fields differ.
 */
namespace RICBox.Core.ViewModels;

using JaldeVia.UI.Core;
using System;
using System.Collections.Generic;

public class ViolationVM(IViolation violation, IDataFieldLiveVM dataField) : ViewModelBase, IViolationVM, IEquatable<ViolationVM>
{
    private readonly IViolation _violation = violation;

    public IDataFieldLiveVM DataField { get; } = dataField;
    public string Message => _violation.Message;
    public ViolationType Type => _violation.Type;
    public bool IsWarning => _violation.IsWarning;

    public override bool Equals(object? obj) => Equals(obj as ViolationVM);

    public bool Equals(ViolationVM? other) => other is not null &&
               EqualityComparer<IViolation>.Default.Equals(_violation, other._violation);

    public override int GetHashCode() => HashCode.Combine(_violation);

    /// <summary>
    /// Two null operands compare equal; a single null is unequal.
    /// </summary>
    public static bool operator ==(ViolationVM? left, ViolationVM? right) => EqualityComparer<ViolationVM>.Default.Equals(left, right);

    public static bool operator !=(ViolationVM? left, ViolationVM? right) => !(left == right);
}
