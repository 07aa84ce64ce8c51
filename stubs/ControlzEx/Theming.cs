// Stand-in for ControlzEx (not served here): ControlzEx.Theming as the theme switchers call it.
// A theme is a resource dictionary; changing the theme swaps it in the application's merged
// dictionaries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ControlzEx.Theming
{
    /// <summary>
    /// Supplies library themes; the library's own provider derives from it.
    /// </summary>
    public abstract class LibraryThemeProvider
    {
    }

    /// <summary>
    /// One theme dictionary of a library, loaded from its address. Its name is the dictionary's
    /// "Theme.Name" entry, or the file name when the dictionary has none.
    /// </summary>
    public class LibraryTheme
    {
        public LibraryTheme(Uri resourceAddress, LibraryThemeProvider libraryThemeProvider)
        {
            Resources = new ResourceDictionary { Source = resourceAddress };
            Name = Resources["Theme.Name"] as string ?? Path.GetFileNameWithoutExtension(resourceAddress.OriginalString);
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; }
    }

    /// <summary>
    /// A theme: the dictionaries of its library themes, or for a theme made at runtime a dictionary
    /// holding its accent colour and showcase brush.
    /// </summary>
    public class Theme
    {
        public Theme(LibraryTheme libraryTheme)
        {
            Name = libraryTheme.Name;
            Resources.MergedDictionaries.Add(libraryTheme.Resources);
        }

        public Theme(string name, string displayName, string baseColorScheme, string colorScheme, Color primaryAccentColor,
            SolidColorBrush showcaseBrush, bool isRuntimeGenerated, bool isHighContrast)
        {
            Name = name;
            Resources["Theme.Name"] = name;
            Resources["Theme.DisplayName"] = displayName;
            Resources["Theme.BaseColorScheme"] = baseColorScheme;
            Resources["Theme.ColorScheme"] = colorScheme;
            Resources["Theme.PrimaryAccentColor"] = primaryAccentColor;
            Resources["Theme.ShowcaseBrush"] = showcaseBrush;
        }

        public string Name { get; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();
    }

    public class ThemeManager
    {
        private readonly List<Theme> _themes = new List<Theme>();

        public static ThemeManager Current { get; } = new ThemeManager();

        /// <summary>
        /// A library theme whose name is already known joins that theme.
        /// </summary>
        public Theme AddLibraryTheme(LibraryTheme libraryTheme)
        {
            var theme = _themes.FirstOrDefault(t => t.Name == libraryTheme.Name);
            if (theme == null)
                return AddTheme(new Theme(libraryTheme));
            theme.Resources.MergedDictionaries.Add(libraryTheme.Resources);
            return theme;
        }

        /// <summary>
        /// A theme whose name is already known is not added again; the known one is returned.
        /// </summary>
        public Theme AddTheme(Theme theme)
        {
            var known = _themes.FirstOrDefault(t => t == theme || t.Name == theme.Name);
            if (known != null)
                return known;
            _themes.Add(theme);
            return theme;
        }

        /// <summary>
        /// Removes every known theme's dictionary from the application's resources and merges the
        /// new one. A missing theme throws.
        /// </summary>
        public Theme ChangeTheme(Application app, Theme newTheme)
        {
            if (app == null)
                throw new ArgumentNullException(nameof(app));
            if (newTheme == null)
                throw new ArgumentNullException(nameof(newTheme));
            AddTheme(newTheme);
            var merged = app.Resources.MergedDictionaries;
            foreach (var theme in _themes)
                merged.Remove(theme.Resources);
            merged.Add(newTheme.Resources);
            return newTheme;
        }
    }
}
