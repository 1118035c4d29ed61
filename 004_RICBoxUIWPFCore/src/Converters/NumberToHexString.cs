using JaldeVia.Core.Util;
using System;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Windows.Data;

namespace RICBox.UI.WPF.Core.Converters
{
    public class NumberToHexString : IValueConverter
    {
        /// <summary>
        /// Formats int, long, ulong and BigInteger as hex with an even digit count of at least 2,
        /// e.g. 0xABC (3 digits) becomes 0x0ABC.
        /// </summary>
        private static string ConvertToHexString<T>(T value)
        {
            if ((new Type[] { typeof(int), typeof(long), typeof(ulong), typeof(BigInteger) }).Contains(typeof(T)))
            {
                //NOTE: does not match ST so keep to 2 digits
                var numDigits = System.Math.Max(2, JaldeVia.Core.Util.Math.NumberOfHexDigits(double.Parse(value!.ToString()!)));

                //Force min 2 digits to match ST with the exception of large numbers
                if (numDigits % 2 != 0)
                {
                    numDigits++;
                }

                var hex = string.Format($"{{0:X{numDigits}}}", value);
                // BigInteger writes a leading sign digit (255 gives 0FF); dropping it keeps the even count.
                return "0x" + (hex.Length > numDigits && hex[0] == '0' ? hex[1..] : hex);
            }

            return (value?.ToString())!;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case int t:
                    return ConvertToHexString(t);
                case long t:
                    return ConvertToHexString(t);
                case ulong t:
                    return ConvertToHexString(t);
                case BigInteger t:
                    return ConvertToHexString(t);
                case string s:
                    return HandleString(s);
                default:
                    // A null value shows as empty text.
                    return value?.ToString() ?? string.Empty;
            }

            string HandleString(string s)
            {
                // Numeric strings are parsed as int first, then long; anything else is shown
                // unchanged.
                if (int.TryParse(s, out int i))
                {
                    return ConvertToHexString(i);
                }
                else if (long.TryParse(s, out long l))
                {
                    return ConvertToHexString(l);
                }

                return s;
            }
        }

        /// <summary>
        /// Parses decimal text, except for a BigInteger target (a register cell), which also takes
        /// hex ("0x1F" or "1F"); text that does not parse is returned unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(int) && int.TryParse(value.ToString(), out int v1))
            {
                return v1;
            }
            else if (targetType == typeof(long) && long.TryParse(value.ToString(), out long v2))
            {
                return v2;
            }
            else if (targetType == typeof(ulong) && ulong.TryParse(value.ToString(), out ulong v3))
            {
                return v3;
            }
            else if (targetType == typeof(BigInteger))
            {
                var text = value.ToString()!.Trim();
                var isHex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
                if (!isHex && BigInteger.TryParse(text, out var v4))
                {
                    return v4;
                }
                // The leading 0 keeps a hex value with its top bit set positive.
                if (BigInteger.TryParse("0" + (isHex ? text[2..] : text), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v5))
                {
                    return v5;
                }
            }

            return value;
        }
    }
}
