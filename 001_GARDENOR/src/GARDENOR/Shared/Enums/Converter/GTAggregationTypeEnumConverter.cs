using System;
using System.Globalization;
using System.Windows.Data;
using Api.Enums.SUT;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for psf aggregation enum
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    /// <example>Converter={StaticResource GTAggregationTypeEnumConverter}</example>
    public class GTAggregationTypeEnumConverter : IValueConverter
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
            // A value that is not a GTPsfAggregationType, including null, is shown as Replace.
            return GTEnumHelperUtil.GetDisplayNameAttribute(value as GTPsfAggregationType? ??
                                                            GTPsfAggregationType.Replace);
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
            // Returns an int code, not a string: Additiv is 0 and Replace is 1. An unknown value
            // also gives 0, so it cannot be told apart from Additiv.
            if (!(value is GTPsfAggregationType aggType))
                return 0;

            switch (aggType)
            {
                case GTPsfAggregationType.Additiv:
                    return 0;
                case GTPsfAggregationType.Replace:
                    return 1;
            }

            return 0;
        }
    }
}
