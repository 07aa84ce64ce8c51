using System;
using System.Globalization;
using System.Windows.Data;
using Api.Enums.SUT;
using Shared.Enums;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for location of config.pro file enum
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal class GTGtCreoConfigLocationConverter : IValueConverter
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
            // A null or wrongly typed value falls back to the enum's default value, which is
            // member 0.
            return GTEnumHelperUtil.GetDisplayNameAttribute((value as GTConfigFileLocation?).GetValueOrDefault());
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
            // Codes: Txt is 1, Usr is 2, Start is 3. Any other value gives 0.
            if (!(value is GTConfigFileLocation gtConfigFileLocation))
                return 0;

            switch (gtConfigFileLocation)
            {
                case GTConfigFileLocation.Txt:
                    return 1;
                case GTConfigFileLocation.Usr:
                    return 2;
                case GTConfigFileLocation.Start:
                    return 3;
            }

            return 0;
        }
    }
}
