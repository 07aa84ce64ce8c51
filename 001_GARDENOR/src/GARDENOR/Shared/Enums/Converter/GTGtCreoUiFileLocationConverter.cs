using System;
using System.Globalization;
using System.Windows.Data;
using Api.Enums.SUT;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for location of menu_def.pro, menubar.mnu, tooltips mapping, qat customization files enum
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal class GTGtCreoUiFileLocationConverter : IValueConverter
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
            // A null or wrongly typed value falls back to member 0 of the enum.
            return GTEnumHelperUtil.GetDisplayNameAttribute((value as RenneLioFileLocation?).GetValueOrDefault());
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
            // Codes: AppData is 0 and Start is 1. Unknown values also give 0, the same as AppData.
            if (!(value is RenneLioFileLocation renneLioFileLocation))
                return 0;

            switch (renneLioFileLocation)
            {
                case RenneLioFileLocation.AppData:
                    return 0;
                case RenneLioFileLocation.Start:
                    return 1;
            }

            return 0;
        }
    }
}
