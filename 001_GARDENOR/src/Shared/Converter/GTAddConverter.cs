/*
 * Binding converter that adds the numeric converter parameter to the bound value, with fixed
 * results for zero and for unparsable input.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Shared.Converter
{
    public class GTAddConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 0;

            parameter ??= 0d;

            // Both values parse with the thread's current culture, not the culture argument. Value
            // 10 and parameter 5 give 15.0. Value 0 gives 50.0 whatever the parameter. A null
            // value or failed parse gives integer 0.
            if (double.TryParse(value.ToString(), out double v)
                && double.TryParse(parameter.ToString(), out double p))
            {
                return v == 0d ? 50d : v + p;
            }

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
