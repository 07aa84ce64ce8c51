// Stand-in for MahApps.Metro (not served here): the attached properties of TextBoxHelper that the
// views set. They are kept on the element; this stand-in draws no watermark and no clear button.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public static class TextBoxHelper
    {
        public static readonly DependencyProperty ClearTextButtonProperty =
            DependencyProperty.RegisterAttached("ClearTextButton", typeof(bool), typeof(TextBoxHelper), new PropertyMetadata(false));

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxHelper), new PropertyMetadata(string.Empty));

        public static bool GetClearTextButton(DependencyObject element)
        {
            return (bool) element.GetValue(ClearTextButtonProperty);
        }

        public static void SetClearTextButton(DependencyObject element, bool value)
        {
            element.SetValue(ClearTextButtonProperty, value);
        }

        public static string GetWatermark(DependencyObject element)
        {
            return (string) element.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(DependencyObject element, string value)
        {
            element.SetValue(WatermarkProperty, value);
        }
    }
}
