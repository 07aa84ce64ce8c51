/*
 * Maps a value to a strikethrough text decoration for one-way WPF bindings, and converting back
 * throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Configurator.Converter {
    public class GTAdminProjectTextDecorationConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null) return null;

            // System.Convert.ToBoolean accepts a bool or a string such as "True"; a value it
            // cannot convert throws instead of returning null.
            return System.Convert.ToBoolean(value) ? TextDecorations.Strikethrough : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
