/*
 * Shows an element only when the bound value is a collection with at least one item. Null values,
 * non-collections and empty collections give Collapsed, and ConvertBack returns null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Shared.DApp.Creo.UI {
    public class GTLengthToVisibilityConverter:
        IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return value is ICollection collection && collection.Count > 0
                ? Visibility.Visible
                : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
