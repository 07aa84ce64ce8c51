/*
 * Registers a hotline theme and optional dark and light library themes with the ControlzEx
 * ThemeManager, then switches the application between them. SwitchTheme queues the change on the
 * UI thread and stores the requested theme's name under the config key "theme"; in hotline mode
 * the hotline theme is applied instead, but the requested name is still stored. SetDefaultTheme
 * reads that key back, chooses light for "LightTheme" and dark for any other value.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ControlzEx.Theming;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Theming;
using NLog;
using Shared.Extensions;

namespace Shared.Themes
{
    /// <summary>
    /// Switches between the light, the dark and the hotline theme
    /// </summary>
    public class GTThemeSwitcher
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly Theme _darkTheme;
        private readonly Theme _hotlineTheme;
        private readonly Theme _lightTheme;

        public GTThemeSwitcher(string lightThemeXml, string darkThemeXml)
        {
            _hotlineTheme = ThemeManager.Current.AddTheme(new Theme("CustomDarkViolet", "CustomDarkViolet", "Light",
                "DarkViolet", Colors.DarkViolet, Brushes.DarkViolet, true, false));

            // When IsEmpty reports the XML empty, _darkTheme stays null, so DarkTheme fails no
            // later than reading theme.Name in SwitchTheme, logs the error and returns false.
            if (!darkThemeXml.IsEmpty())
                _darkTheme = ThemeManager.Current.AddLibraryTheme(new LibraryTheme(new Uri(darkThemeXml),
                    MahAppsLibraryThemeProvider.DefaultInstance));

            if (!lightThemeXml.IsEmpty())
                _lightTheme = ThemeManager.Current.AddLibraryTheme(new LibraryTheme(new Uri(lightThemeXml),
                    MahAppsLibraryThemeProvider.DefaultInstance));
        }

        /// <summary>
        /// Returns false only for exceptions raised on the calling thread; a failure in a change
        /// queued to the UI thread is not caught here.
        /// </summary>
        public bool DarkTheme()
        {
            try
            {
                SwitchTheme(_darkTheme);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes LightTheme to Config.Get as the default for the "theme" key.
        /// </summary>
        public string GetCurrentTheme()
        {
            return GTAbstractGlobals.Config.Get("theme", "LightTheme");
        }

        public bool LightTheme()
        {
            try
            {
                SwitchTheme(_lightTheme);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return false;
            }

            return true;
        }

        internal void SetDefaultTheme()
        {
            switch (GetCurrentTheme())
            {
                case "LightTheme":
                    LightTheme();
                    break;
                default:
                    DarkTheme();
                    break;
            }
        }

        private void SwitchTheme(Theme theme)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                ThemeManager.Current.ChangeTheme(Application.Current,
                    GTAbstractGlobals.IsHotlineMode ? _hotlineTheme : theme));
            // Runs right after queuing, so the name is saved even before the UI thread applies the
            // theme.
            GTAbstractGlobals.Config.Set("theme", theme.Name);
        }
    }
}
