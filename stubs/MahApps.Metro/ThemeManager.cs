// Stand-in for MahApps.Metro 1.x (not served here): the static ThemeManager of the GT_DBC and
// Material Browser theme switchers. Accents and base themes are named resource dictionaries that
// the host registers; changing the style swaps them in the application's merged dictionaries.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MahApps.Metro
{
    public class Accent
    {
        public Accent(string name, Uri resourceAddress)
        {
            Name = name;
            Resources = new ResourceDictionary { Source = resourceAddress };
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public class AppTheme
    {
        public AppTheme(string name, Uri resourceAddress)
        {
            Name = name;
            Resources = new ResourceDictionary { Source = resourceAddress };
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    public static class ThemeManager
    {
        private static readonly List<Accent> Accents = new List<Accent>();
        private static readonly List<AppTheme> AppThemes = new List<AppTheme>();

        /// <summary>
        /// Registers an accent dictionary under its name; false when the name is taken.
        /// </summary>
        public static bool AddAccent(string name, Uri resourceAddress)
        {
            if (GetAccent(name) != null)
                return false;
            Accents.Add(new Accent(name, resourceAddress));
            return true;
        }

        /// <summary>
        /// Registers a base theme dictionary (e.g. BaseLight, BaseDark) under its name; false when the
        /// name is taken.
        /// </summary>
        public static bool AddAppTheme(string name, Uri resourceAddress)
        {
            if (GetAppTheme(name) != null)
                return false;
            AppThemes.Add(new AppTheme(name, resourceAddress));
            return true;
        }

        /// <summary>
        /// Replaces the registered accent and base theme dictionaries in the application's merged
        /// dictionaries by the given ones. A missing accent or theme throws.
        /// </summary>
        public static void ChangeAppStyle(Application app, Accent newAccent, AppTheme newTheme)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));
            if (newAccent == null)
                throw new ArgumentNullException(nameof(newAccent));
            if (newTheme == null)
                throw new ArgumentNullException(nameof(newTheme));
            var merged = app.Resources.MergedDictionaries;
            foreach (var accent in Accents)
                merged.Remove(accent.Resources);
            foreach (var theme in AppThemes)
                merged.Remove(theme.Resources);
            merged.Add(newTheme.Resources);
            merged.Add(newAccent.Resources);
        }

        /// <summary>
        /// The registered accent of that name (ignoring case), or null.
        /// </summary>
        public static Accent GetAccent(string accentName)
        {
            return Accents.FirstOrDefault(a => string.Equals(a.Name, accentName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The registered base theme of that name (ignoring case), or null.
        /// </summary>
        public static AppTheme GetAppTheme(string appThemeName)
        {
            return AppThemes.FirstOrDefault(t => string.Equals(t.Name, appThemeName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
