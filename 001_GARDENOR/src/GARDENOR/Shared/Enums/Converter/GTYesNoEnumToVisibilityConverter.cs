/*
 * WPF converter from a GTYesNo value to visibility: Yes and Inherit show the element, and any
 * other value collapses it, including null or a non-GTYesNo object, which is treated as No.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.Enums.Converter
{
    // ReSharper disable once UnusedMember.Global Called by a property
    class GTYesNoEnumToVisibilityConverter : IValueConverter
    {
        // ReSharper disable once UnusedMember.Global Called by a property
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value is GTYesNo ? (GTYesNo)value : GTYesNo.No) switch
            {
                GTYesNo.Inherit or GTYesNo.Yes => Visibility.Visible,
                _ => Visibility.Collapsed,
            };
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns an empty string whatever the input, so a two-way binding gets no GTYesNo
            // back.
            return string.Empty;
        }
    }
}
