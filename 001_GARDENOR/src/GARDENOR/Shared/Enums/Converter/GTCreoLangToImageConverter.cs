using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Api.Enums.SUT;
using GARDENOR.Properties;

namespace GARDENOR.Shared.Enums.Converter
{
    /// <summary>
    /// IValueConverter for creo language
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    internal class GTCreoLangToImageConverter : IValueConverter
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
            // The default enum value, like null or a wrong type, means no flag. UnsetValue makes
            // the binding use its fallback value.
            var lang = (value as GTCreoLangId?).GetValueOrDefault();
            if (lang == default(GTCreoLangId))
                return DependencyProperty.UnsetValue;

            return GetFlag(lang);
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
            return string.Empty;
        }

        /// <summary>
        /// Maps each language to its flag resource. Unknown languages and any error while drawing
        /// return UnsetValue, so the binding never fails on a flag.
        /// </summary>
        private static object GetFlag(GTCreoLangId v)
        {
            try
            {
                Image i;

                switch (v)
                {
                    case GTCreoLangId.English:
                        i = Resources.us;
                        break;
                    // Traditional Chinese uses the tw image, and simplified Chinese uses the ch
                    // image.
                    case GTCreoLangId.Chinesise:
                        i = Resources.tw;
                        break;
                    case GTCreoLangId.ChinesiseSimple:
                        i = Resources.ch;
                        break;
                    case GTCreoLangId.Corean:
                        i = Resources.ko;
                        break;
                    case GTCreoLangId.France:
                        i = Resources.fr;
                        break;
                    case GTCreoLangId.German:
                        i = Resources.de;
                        break;
                    case GTCreoLangId.Italian:
                        i = Resources.it;
                        break;
                    case GTCreoLangId.System:
                        i = Resources.sys;
                        break;
                    case GTCreoLangId.Spanish:
                        i = Resources.es;
                        break;
                    case GTCreoLangId.Japanise:
                        i = Resources.jp;
                        break;
                    case GTCreoLangId.Russian:
                        i = Resources.ru;
                        break;
                    case GTCreoLangId.Portuguese:
                        // Portuguese uses the br flag.
                        i = Resources.br;
                        break;
                    default:
                        i = null;
                        break;
                }

                BitmapImage result = null;
                if (i != null)
                    result = ToBitmapImage(i);

                return result ?? DependencyProperty.UnsetValue;
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        /// <summary>
        /// Converts a GDI image into a WPF BitmapImage by writing it to a PNG stream in memory.
        /// </summary>
        private static BitmapImage ToBitmapImage(Image bitmap)
        {
            if (bitmap == null)
                return null;

            using (var memory = new MemoryStream())
            {
                var bI = new BitmapImage();
                bitmap.Save(memory, ImageFormat.Png);
                memory.Position = 0;
                bI.BeginInit();
                bI.StreamSource = memory;
                // OnLoad decodes the image during EndInit. This allows the stream to be disposed
                // when the using block ends, and the image stays usable.
                bI.CacheOption = BitmapCacheOption.OnLoad;
                bI.EndInit();
                return bI;
            }
        }
    }
}
