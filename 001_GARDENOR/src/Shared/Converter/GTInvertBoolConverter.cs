/*
 * Two-way binding converter that negates a boolean in both directions.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Shared.Converter
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class GTInvertBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value counts as false and so yields true. A value that is not a boolean makes
            // the unboxing cast throw InvalidCastException.
            bool boolValue = (bool?) value ?? false;

            return !boolValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool boolValue = (bool?) value ?? false;

            return !boolValue;
        }
    }
}
