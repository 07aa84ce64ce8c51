using System;
using System.Globalization;
using System.Windows.Data;
using Api.Enums.SUT;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for win, linux project selection
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal class GTDisplayProjectsConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inherit, or a value that is not a GTDisplayProjects, is shown as an empty string
            // instead of a display name.
            var enumVar = value as GTDisplayProjects? ?? GTDisplayProjects.Inherit;
            return enumVar == GTDisplayProjects.Inherit ? "" : GTEnumHelperUtil.GetDisplayNameAttribute(enumVar);
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <see langword="null" />, the valid null value is used.
        /// </returns>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Returns the string codes Inherit "", No "0", Yes "1", Deactivated "2" and
            // Withwarnings "3". A value that is not a GTDisplayProjects returns the enum member
            // Inherit, not a string.
            if (!(value is GTDisplayProjects gtDisplayProjects))
                return GTDisplayProjects.Inherit;

            switch (gtDisplayProjects)
            {
                case GTDisplayProjects.Inherit:
                    return "";
                case GTDisplayProjects.Deactivated:
                    return "2";
                case GTDisplayProjects.No:
                    return "0";
                case GTDisplayProjects.Withwarnings:
                    return "3";
                case GTDisplayProjects.Yes:
                    return "1";
            }

            return "";
        }
    }
}
