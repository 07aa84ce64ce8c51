using System;
using System.Windows;
using System.Windows.Markup;

namespace RENNELIO.i18n
{
    /// <summary>
    /// {res:Localize File.Key}: the text of that key in the language dictionary that GTLangUtil
    /// loads, taken as a dynamic resource so that it follows a language switch.
    /// </summary>
    public class LocalizeExtension : MarkupExtension
    {
        private readonly string _key;

        public LocalizeExtension(string key)
        {
            _key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new DynamicResourceExtension(_key).ProvideValue(serviceProvider);
        }
    }
}
