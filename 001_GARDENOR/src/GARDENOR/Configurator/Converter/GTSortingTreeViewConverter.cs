/*
 * Wraps a bound list in a new collection view sorted ascending by the property named in the
 * converter parameter, for one-way use.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace GARDENOR.Configurator.Converter {
    public class GTSortingTreeViewConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // A value that is not an IList, including null, yields an empty view rather than an
            // error.
            var src = value as IList ?? new ArrayList();
            var src1 = new ListCollectionView(src);
            // The parameter must be non-null, because its string form, such as "Name", names the
            // sort property.
            var sort = new SortDescription(parameter.ToString(), ListSortDirection.Ascending);
            src1.SortDescriptions.Add(sort);
            return src1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return null;
        }
    }
}
