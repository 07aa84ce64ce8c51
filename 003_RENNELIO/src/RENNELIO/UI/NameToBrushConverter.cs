/*
 * Marks long file names: the text after the last forward or back slash gets a red brush when it
 * has more than 31 characters. Otherwise DependencyProperty.UnsetValue is returned, so the target
 * keeps its normal value; e.g. "C:\mats\abc.mtl" gives "abc.mtl", 7 characters, and UnsetValue.
 * ConvertBack is not supported.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace RENNELIO.UI
{
    public class NameToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value makes filename null; the normal brush is kept.
            string filename = value as string;
            if (filename == null)
                return DependencyProperty.UnsetValue;

            // Extract filename from path
            int lastIndexOfFwdSlash = filename.LastIndexOf("/");
            int lastIndexOfBackSlash = filename.LastIndexOf("\\");

            // The later separator wins, so paths that mix both kinds are cut at the last separator
            // of either kind.
            if (lastIndexOfBackSlash > lastIndexOfFwdSlash)
                lastIndexOfFwdSlash = lastIndexOfBackSlash;

            if (lastIndexOfFwdSlash != -1)
                filename = filename.Substring(lastIndexOfFwdSlash + 1);

            if (filename.Count() > 31)
                return Brushes.Red;

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
