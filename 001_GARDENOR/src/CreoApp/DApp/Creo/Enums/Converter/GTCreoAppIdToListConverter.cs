/*
 * Converts an enum value into the list of its type's values for WPF bindings, narrowed by the
 * converter parameter: "Creo7" returns every value, and any other text keeps only GTCreoAppId
 * values whose valid-release attribute contains that text; converting back is not supported.
 */
using Api.Enums.SUT;
using Shared.Enums;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CreoApp.DApp.Creo.Enums.Converter;

public class GTCreoAppIdToListConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not Enum)
            return null;
        var type = value.GetType();
        string? filters = parameter?.ToString() ?? string.Empty;
        var array = Enum.GetValues(type);
        if (filters == "Creo7")
        {
            return array;
        }

        try
        {
            // Cast fails for any enum type other than GTCreoAppId; that and any other exception
            // fall back to the full unfiltered array.
            var list = array.Cast<GTCreoAppId>().Where(v => GTEnumHelperUtil.GetValidReleasesAttribute(v).Contains(filters)).ToList();

            return list;
        }
        catch
        {
            return array;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
