/*
 * Binding converter that loads an image from a path relative to GTAbstractGlobals.BaseUri into a
 * frozen BitmapImage. Null, blank or failing input returns DependencyProperty.UnsetValue, so the
 * binding uses its fallback instead.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Shared.Extensions;

namespace Shared.Converter
{
    public class GTUriToCachedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                    return DependencyProperty.UnsetValue;

                // IsEmpty also treats whitespace-only text as empty.
                if (value.ToString().IsEmpty())
                    return DependencyProperty.UnsetValue;

                var returnValue = new BitmapImage();
                returnValue.BeginInit();
                returnValue.UriSource = new Uri(GTAbstractGlobals.BaseUri, value.ToString());
                // OnLoad reads the whole image during EndInit, so the source is not kept open
                // after conversion.
                returnValue.CacheOption = BitmapCacheOption.OnLoad;
                returnValue.EndInit();
                // Freezing makes the bitmap read-only and usable from threads other than the one
                // that created it.
                returnValue.Freeze();

                return returnValue;
            }
            catch
            {
                // Any failure, such as a malformed path or an unreadable image, yields UnsetValue
                // instead of an exception.
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Updates coming from the target are ignored.
            return Binding.DoNothing;
        }
    }
}
