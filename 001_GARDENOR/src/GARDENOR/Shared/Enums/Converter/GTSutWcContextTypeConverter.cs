/*
 * Turns a GTSutWcContextType into its display name for the UI, and turns it back into a numeric
 * string code.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Api.Enums.SUT;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// Converter context for integrity->options->context
    /// </summary>
    internal class GTSutWcContextTypeConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value of another type is shown as the display name of Projekt.
            return GTEnumHelperUtil.GetDisplayNameAttribute(value as GTSutWcContextType? ?? GTSutWcContextType.Projekt);
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (!(value is GTSutWcContextType gtSutWcContext))
                return GTSutWcContextType.Inherit;

            // The codes do not follow the member order: Produkt maps to "3" and Projekt to "2",
            // and no member maps to "1".
            switch (gtSutWcContext)
            {
                case GTSutWcContextType.Inherit:
                    return "0";
                case GTSutWcContextType.Produkt:
                    return "3";
                case GTSutWcContextType.Projekt:
                    return "2";
                case GTSutWcContextType.Bibliothek:
                    return "4";
            }

            // Any member outside the four cases gets "0", the same code as Inherit.
            return "0";
        }
    }
}
