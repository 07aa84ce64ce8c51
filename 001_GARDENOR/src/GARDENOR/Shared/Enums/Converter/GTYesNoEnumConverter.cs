using System;
using System.Globalization;
using System.Windows.Data;
using Shared.Enums;
using Shared.Enums.SUT;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for yes and no enum
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    /// <example>Converter={StaticResource GTYesNoEnumConverter}</example>
    [ValueConversion(typeof(GTYesNo), typeof(string))]
    internal class GTYesNoEnumConverter : IValueConverter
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
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a GTYesNo, including null, is shown as the display name of
            // GTYesNo.Inherit.
            return GTEnumHelperUtil.GetDisplayNameAttribute(value as GTYesNo? ?? GTYesNo.Inherit);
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Produces the stored codes "1" and "0". Any other value, including None, gives an
            // empty string.
            if (!(value is GTYesNo yesno))
                return string.Empty;

            switch (yesno)
            {
                case GTYesNo.Yes:
                    return "1";
                case GTYesNo.No:
                    return "0";
            }

            return string.Empty;
        }
    }
}
