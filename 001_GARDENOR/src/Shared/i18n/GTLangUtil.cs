/*
 * Loads the localization resource dictionary for the app language and looks up translated strings
 * in the application resources. The language comes from config key "lang", defaulting to the
 * current UI culture, and is written back. Switching replaces the localization dictionary among
 * the merged dictionaries in place or appends it, and a missing file falls back to English.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using Shared.Util;

namespace Shared.i18n
{
    public static class GTLangUtil
    {
        public const string EmptyFormat = "Global_Empty";
        public static string CurrentLang { get; private set; }

        public static string GetCurrentCultureName()
        {
            var lang = GTAbstractGlobals.Config.Get("lang", CultureInfo.CurrentUICulture.Name);
            GTAbstractGlobals.Config.Set("lang", lang);
            // Here de-DE is stored as de-DE but CurrentLang becomes de; a two-letter code stays as
            // is.
            CurrentLang = lang.Length > 2 ? lang.Substring(0, 2) : lang;
            GTAppUtil.ReadIds();
            return lang;
        }

        public static void SetDefaultLanguage()
        {
            SetLanguageResourceDictionary(GetLocXamlFilePath("lang", GetCurrentCultureName()));
        }

        public static void SwitchLanguage(string lang)
        {
            // new CultureInfo throws CultureNotFoundException for an unknown name before anything
            // else changes; unlike GetCurrentCultureName, CurrentLang takes lang unshortened here.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
            SetLanguageResourceDictionary(GetLocXamlFilePath("lang", lang));
            CurrentLang = lang;
            GTAbstractGlobals.Config.Set("lang", lang);
            GTAppUtil.ReadIds();
        }

        /// <summary>
        /// Returns a text naming the key when no resource exists, and an empty string on any
        /// exception, such as more placeholders than values. With values, the text is formatted and
        /// each literal backslash-n becomes a line break; without values it is returned unchanged.
        /// </summary>
        internal static string GetTranslation(string key, params object[] values)
        {
            try
            {
                if (Application.Current.TryFindResource(key) == null) return "No translation found for " + key;

                return values != null && values.Length != 0
                    ? string.Format(Application.Current.TryFindResource(key).ToString(), values).Replace("\\n", "\n")
                    : Application.Current.TryFindResource(key).ToString();
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Drops any region part, inside the localization directory: lang and de-DE give
        /// lang.de.xaml, lang and en give lang.en.xaml.
        /// </summary>
        private static string GetLocXamlFilePath(string element, string inFiveCharLang)
        {
            var localizationFile = $"{element}.{inFiveCharLang}.xaml";
            if (inFiveCharLang.IndexOf("-", StringComparison.Ordinal) >= 0)
                localizationFile = element + "." + inFiveCharLang.Substring(0, inFiveCharLang.IndexOf("-", StringComparison.Ordinal)) + ".xaml";

            return Path.Combine(GTAppUtil.GetLocalizationDir(), localizationFile);
        }
        private static void SetLanguageResourceDictionary(string inFile)
        {
            if (File.Exists(inFile))
            {
                ResourceDictionary dict = new ResourceDictionary()
                {
                    Source = new Uri(@inFile),
                };
                // Finds the first merged dictionary whose ResourceDictionaryName starts with Loc-
                // and does not end with default; replacing it at that index keeps its lookup
                // precedence. The loaded file must define such a name itself, or the next switch
                // appends instead of replacing.
                int replacementLocation = -1;
                for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
                {
                    ResourceDictionary rd = Application.Current.Resources.MergedDictionaries[i];
                    if (!rd.Contains("ResourceDictionaryName"))
                        continue;

                    if (rd["ResourceDictionaryName"].ToString().StartsWith("Loc-") && !rd["ResourceDictionaryName"].ToString().EndsWith("default"))
                    {
                        replacementLocation = i;
                        break;
                    }
                }

                if (replacementLocation == -1)
                    Application.Current.Resources.MergedDictionaries.Add(dict);
                else
                    Application.Current.Resources.MergedDictionaries[replacementLocation] = dict;
            }
            else if (!string.Equals(inFile, GetLocXamlFilePath("lang", "en"), StringComparison.OrdinalIgnoreCase))
            { //Doesn't exist return to standard
                // A missing file switches the language to en instead, unless the en file itself is missing.
                SwitchLanguage("en");
            }
        }
    }
}
