using System;
using System.Collections.Generic;
using JaldeVia.Core;

namespace RICBox.Core
{
    /// <summary>
    /// Represents an option assigned directly to a data field.
    /// This option can represent a single Enum or Collection source labeled option or a Comment List option.
    /// </summary>
    public class DataFieldOption : NotifiableObject, IEquatable<DataFieldOption>
    {
        /// <summary>
        /// Private backing field for <see cref="Value"/>
        /// </summary>
        private object _value;

        /// <summary>
        /// Private backing field for <see cref="Display"/>.
        /// </summary>
        private string _display;

        /// <summary>
        /// The numeric value of the option.
        /// </summary>
        public object Value
        {
            // Value and Display both feed the hash code, so changing either while the option sits
            // in a hash set or dictionary key strands it.
            get => _value;
            set => Set(ref _value, value);
        }

        /// <summary>
        /// The display name of the option.
        /// </summary>
        public string Display
        {
            get => _display;
            set => Set(ref _display, value);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj) => Equals(obj as DataFieldOption);

        /// <inheritdoc/>
        public override int GetHashCode() => HashCode.Combine(Value, Display);

        /// <inheritdoc/>
        public bool Equals(DataFieldOption other)
        {
            // Value is compared with the default object comparer, so a boxed 1 and a boxed 1L
            // differ and the options are unequal.
            return other != null &&
                   EqualityComparer<object>.Default.Equals(Value, other.Value) &&
                   Display == other.Display;
        }

        public static bool operator ==(DataFieldOption left, DataFieldOption right)
        {
            // The default comparer handles nulls itself: two nulls compare equal and one null side
            // is unequal, with no call on a null instance.
            return EqualityComparer<DataFieldOption>.Default.Equals(left, right);
        }

        public static bool operator !=(DataFieldOption left, DataFieldOption right) => !(left == right);
    }
}
