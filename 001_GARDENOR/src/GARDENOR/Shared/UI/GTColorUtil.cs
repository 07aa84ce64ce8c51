/*
 * Helpers for WPF colors: they choose black or white text for a background by its weighted
 * brightness, and format a System.Drawing color as an ARGB hex string.
 */
using System.Windows.Media;

namespace GARDENOR.Shared.UI
{
    public static class GTColorUtil
    {
        /// <summary>
        /// Anything BrushConverter cannot parse, such as an unknown color name, throws and falls
        /// back to white.
        /// </summary>
        public static SolidColorBrush CalcOptimalForegroundColor(string value)
        {
            try
            {
                var foreground = (SolidColorBrush) new BrushConverter().ConvertFrom(value);
                // Brightness is 0.299 R + 0.587 G + 0.114 B, and a value above 186 gives black
                // text, otherwise white. Yellow (255,255,0) scores 225.9 and gets black; blue
                // (0,0,255) scores 29.1 and gets white.
                if(foreground != null)
                    return new SolidColorBrush(((int.Parse(foreground.Color.R.ToString()) * 0.299) +
                                        (int.Parse(foreground.Color.G.ToString()) * 0.587) +
                                        (int.Parse(foreground.Color.B.ToString()) * 0.114)) > 186
                                           ? Colors.Black
                                           : Colors.White);
                return new SolidColorBrush(Colors.White);
            }
            catch 
            {
                return new SolidColorBrush(Colors.White);
            }
        }

        public static SolidColorBrush CalcOptimalForegroundColor(SolidColorBrush brush)
        {
            try
            {

                // A null brush gets white; otherwise the same brightness rule as in the string
                // overload applies.
                if (brush != null)
                    return new SolidColorBrush(((int.Parse(brush.Color.R.ToString()) * 0.299) +
                                                (int.Parse(brush.Color.G.ToString()) * 0.587) +
                                                (int.Parse(brush.Color.B.ToString()) * 0.114)) > 186
                                                   ? Colors.Black
                                                   : Colors.White);
                return new SolidColorBrush(Colors.White);
            }
            catch 
            {
                return new SolidColorBrush(Colors.White);
            }
        }

        public static string ColorToHexConverter(System.Drawing.Color c)
        {
            try
            {
                // Alpha comes first, so opaque red becomes "#FFFF0000".
                return "#" + c.A.ToString("X2") + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");    
            }
            catch
            {
                return "#FF000000";                    
            }
        }
    }
}
