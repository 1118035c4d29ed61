using System;
using System.Globalization;
using System.Numerics;
using System.Windows.Data;

namespace RICBox.UI.WPF.Core.Converters
{
    public class ValueAsTypeToNullableBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Numbers are true only when exactly 1, so 2 gives false rather than null.
            return value switch
            {
                int t => t == 1,
                long t => t == 1,
                ulong t => t == 1,
                BigInteger t => t.IsOne,
                string s => bool.TryParse(s, out var b) && b,
                bool t => t,
                _ => null, //NOTE: can't access value at this point since it will update itself
            };
        }

        public object? ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(BigInteger))
            {
                // Only a BigInteger target gets a BigInteger; a long or ulong target gets 1 or 0 of
                // its own type, and every other target an int 1 or 0.
                return value is bool t ? (t ? new BigInteger(1) : new BigInteger(0)) : null;
            }

            if (targetType == typeof(long) || targetType == typeof(ulong))
            {
                return value is bool t3 ? System.Convert.ChangeType(t3 ? 1 : 0, targetType) : null;
            }

            return value is bool t2 ? (t2 ? 1 : 0) : null;
        }
    }
}
