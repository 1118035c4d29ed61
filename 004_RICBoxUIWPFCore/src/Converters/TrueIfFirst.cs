/*
 * Answers whether the second of exactly two bound values is the first item of the collection given
 * as the first value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RICBox.UI.WPF.Core.Converters
{
    /// <summary>
    /// Converter that check if second value is first element of collection
    /// </summary>
    public class TrueIfFirst : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Object == compares references, so an equal but separate object gives false; a null,
            // empty or value-type collection yields a null first item, which matches only a null
            // second value.
            return (value.Length == 2 && ((value[0] as IEnumerable<object>)?.FirstOrDefault() == value[1]));
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return [Binding.DoNothing, Binding.DoNothing];
        }
    }
}
