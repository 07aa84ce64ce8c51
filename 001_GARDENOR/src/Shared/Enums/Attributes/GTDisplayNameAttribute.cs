/*
 * Two field attributes that store the translation of the given key. When GTLangUtil returns text
 * starting with "No translation", they store the key itself.
 */
using System;
using Shared.i18n;
using static System.String;

namespace Shared.Enums.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTIsoThreeLetterCode : GTGenericAttribute
    {
        /// <summary>
        /// Attribute constructors run each time the attribute is retrieved, so the stored text
        /// follows the language active at lookup time.
        /// </summary>
        public GTIsoThreeLetterCode(string value)
            : base(Shared.i18n.GTLangUtil.GetTranslation(value).StartsWith("No translation") ? value : Shared.i18n.GTLangUtil.GetTranslation(value))
        {
        }
    }
    
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GTDisplayNameAttribute : GTGenericAttribute
    {
        public GTDisplayNameAttribute(string value)
            : base(Shared.i18n.GTLangUtil.GetTranslation(value).StartsWith("No translation") ? value: Shared.i18n.GTLangUtil.GetTranslation(value))
        {
        }
    }
}
