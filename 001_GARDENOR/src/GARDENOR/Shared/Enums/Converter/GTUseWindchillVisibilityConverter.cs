/*
 * Shows a bound element only when the search mode is Yes or Inherit and collapses it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Api.Enums.SUT;

namespace GARDENOR.Shared.Enums.Converter
{
    internal class GTUseWindchillVisibilityConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value of another type becomes the enum's zero value, which is visible only
            // if that member is Yes or Inherit.
            var searchMode = value is GTTbxSearchMode mode ? mode : default(GTTbxSearchMode);

            switch (searchMode)
            {
                case GTTbxSearchMode.Yes:
                case GTTbxSearchMode.Inherit:
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Empty;
        }
    }
}
