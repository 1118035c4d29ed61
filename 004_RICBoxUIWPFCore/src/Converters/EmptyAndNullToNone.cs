/*
 * Shows null or an empty string as the text "None" and passes every other value, including
 * non-strings, through unchanged; it works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RICBox.UI.WPF.Core.Converters
{
    public class EmptyAndNullToNone : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value switch
            {
                string s => s.Length == 0 ? "None" : s,
                null => "None",
                _ => value,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits made in the target are never written back to the source.
            return Binding.DoNothing;
        }
    }
}
