/*
 * Binding converter that maps a boolean to a text decoration: true gives no decoration and false
 * gives strikethrough.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Shared.Converter
{
    public class GTStrikeThroughConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // System.Convert.ToBoolean also accepts numbers and the strings "True" and "False", so
            // 0 gives strikethrough. Values it cannot convert throw.
            return System.Convert.ToBoolean(value) ? null : TextDecorations.Strikethrough;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
