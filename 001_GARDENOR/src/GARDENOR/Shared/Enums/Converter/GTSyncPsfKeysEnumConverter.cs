using System;
using System.Globalization;
using System.Windows.Data;
using Api.Enums.SUT;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for psf key sync enum
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    /// <example>Converter={StaticResource GTSyncPsfKeysEnumConverter}</example>
    internal class GTSyncPsfKeysEnumConverter : IValueConverter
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
            return GTEnumHelperUtil.GetDisplayNameAttribute(value as GTPsfSyncType? ?? GTPsfSyncType.Inherit);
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
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The code is the enum's underlying integer written as a string, for example 1 becomes
            // "1". Anything else gives an empty string.
            return value is GTPsfSyncType ? ((int)(GTPsfSyncType)value).ToString() : string.Empty;
        }
    }
}
