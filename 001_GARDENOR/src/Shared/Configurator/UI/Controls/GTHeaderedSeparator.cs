using System.Windows;
using System.Windows.Controls;

namespace Shared.Configurator.UI.Controls
{
    /// <summary>
    /// Control exposing a bindable Header string. It has no template in code, so its look must come
    /// from a style.
    /// </summary>
    public class GTHeaderedSeparator : Control
    {
        // Using a DependencyProperty as the backing store for Header.    This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(GTHeaderedSeparator));

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }
}
