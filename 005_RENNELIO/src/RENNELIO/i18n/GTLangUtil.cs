/*
 * Selects and loads the translation dictionary. A culture name comes from the saved "lang" setting
 * or the current UI culture and is cut down to its language part. The matching lang.*.xaml is then
 * loaded from the i18N folder beside the executable or, if that file is absent, from the same path
 * packed into the application. The loaded dictionary replaces the current localized merged
 * dictionary, so resource lookups, GetTranslation included, return the new texts.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Linq;

namespace RENNELIO.i18n
{
    public static class GTLangUtil
    {
        private const string GlobalizeDir = "i18N";
        
        public static string GetCurrentCultureName()
        {            
            // Falls back to the current UI culture name when nothing is saved, and writes the
            // result back so it is stored from then on.
            var lang = GTGlobals.Config.Get("lang", CultureInfo.CurrentUICulture.Name);
            GTGlobals.Config.Set("lang", lang);
            return lang;
        }

        // sets the default language of LANTAVEX
        public static void SetDefaultLanguage()
        {
            SetLanguageResourceDictionary(GetLocXamlFilePath("lang", GetCurrentCultureName()));
        }

        // Switch language as soon as a language being selected
        public static void SwitchLanguage(string inFiveCharLang)
        {
            // Only the calling thread's UI culture changes; an unknown name makes the CultureInfo
            // constructor throw before anything is loaded or saved.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(inFiveCharLang);
            SetLanguageResourceDictionary(GetLocXamlFilePath("lang", inFiveCharLang));
            GTGlobals.Config.Set("lang", inFiveCharLang);
        }

        /// <summary>
        /// Get actual translations for parameters of key
        /// </summary>
        /// <param name="key">Key in lang-xaml for translation</param>
        /// <param name="values">Input values for translation</param>
        /// <returns></returns>
        internal static string GetTranslation(
            string key,
            params object[] values)
        {
            // A missing key gives a readable placeholder. Without values the resource text is
            // returned as is. With values it is formatted and each literal backslash-n pair
            // becomes a line break, so "{0} files" followed by backslash-n, with the value 3,
            // gives "3 files" and a real newline.
            return Application.Current.TryFindResource(key) == null
                ? "No translation found for " + key
                : values == null || values.Length == 0
                    ? Application.Current.TryFindResource(key).ToString()
                    : string.Format(Application.Current.TryFindResource(key).ToString(), values).Replace("\\n", "\n");
        }

        /// <summary>
        /// Get correct language file from GlobalizeDir
        /// </summary>
        /// <param name="element"></param>
        /// <param name="inFiveCharLang"></param>
        /// <returns></returns>
        private static string GetLocXamlFilePath(string element, string inFiveCharLang)
        {
            string locXamlFile = element + "." + inFiveCharLang + ".xaml";
            // Region suffixes are dropped: "de-DE" gives lang.de.xaml and "en" stays lang.en.xaml;
            // a name that starts with a hyphen keeps its full form, because the index must be
            // above 0.
            if (inFiveCharLang.IndexOf("-", StringComparison.Ordinal) > 0)
            {
                locXamlFile = element + "." + inFiveCharLang.Substring(0, inFiveCharLang.IndexOf("-", StringComparison.Ordinal)) + ".xaml";
            }
            return System.IO.Path.Combine(System.IO.Path.Combine(AppContext.BaseDirectory, GlobalizeDir), locXamlFile);
        }

        [SuppressMessage("ReSharper", "PossibleNullReferenceException")]
        private static void SetLanguageResourceDictionary(string inFile)
        {
            if (System.IO.File.Exists(inFile))
            {
                // The file exists on disk, so it is loaded from its absolute file URI; the else
                // branch loads the same file name from the application package.
                ResourceDictionary rdLocalization = new ResourceDictionary() { Source = new Uri(inFile) };

                // find resource dictionary to replace
                int pos = -1;
                // Takes the first merged dictionary tagged with a Loc- name that does not end in
                // default and replaces it in place; default-tagged dictionaries are never
                // replaced. If none is found, the new one is appended, and WPF searches later
                // merged dictionaries first.
                for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
                {
                    ResourceDictionary rd = Application.Current.Resources.MergedDictionaries[i];
                    if (rd.Contains("ResourceDictionaryName") && rd["ResourceDictionaryName"].ToString().StartsWith("Loc-") && !rd["ResourceDictionaryName"].ToString().EndsWith("default"))
                    {
                        pos = i;
                        break;
                    }
                }

                // Replace or add new localized resource dictionary
                if (pos == -1)
                    Application.Current.Resources.MergedDictionaries.Add(rdLocalization);
                else
                    Application.Current.Resources.MergedDictionaries[pos] = rdLocalization;
            }
            else
            {
                //find file in application resources
                ResourceDictionary rdLocalization = new ResourceDictionary() { Source = new Uri(@"pack://application:,,,/i18N/" + System.IO.Path.GetFileName(inFile), UriKind.RelativeOrAbsolute) };
                //find resource dictionary to replace
                int pos = -1;
                for (int i = 0; i < Application.Current.Resources.MergedDictionaries.Count; i++)
                {
                    ResourceDictionary rd = Application.Current.Resources.MergedDictionaries[i];
                    if (rd.Contains("ResourceDictionaryName") && rd["ResourceDictionaryName"].ToString().StartsWith("Loc-") && !rd["ResourceDictionaryName"].ToString().EndsWith("default"))
                    {
                        pos = i;
                        break;
                    }
                }

                //replace or add new localized resource dictionary
                if (pos == -1)
                    Application.Current.Resources.MergedDictionaries.Add(rdLocalization);
                else
                    Application.Current.Resources.MergedDictionaries[pos] = rdLocalization;
            }
        }
    }
}
