/*
 * Registers up to three MahApps library themes from XAML resource URIs and switches the running
 * WPF application between them. It also records the chosen theme's name under the "theme" key of
 * GTGlobals.Config. SetDefaultTheme reads that key back to reapply the stored choice, so the
 * config must already be loaded before it is called.
 */
using System;
using ControlzEx.Theming;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro.Theming;

namespace RENNELIO.Themes
{
    public class GTThemeSwitcher
    {
        private readonly Theme _blueTheme;
        private readonly Theme _darkTheme;
        private readonly Theme _lightTheme;

        /// <summary>
        /// A blank URI leaves that theme field null; switching to it later fails inside SwitchTheme
        /// and the public method returns false.
        /// </summary>
        public GTThemeSwitcher(string blueThemeXml, string lightThemeXml, string darkThemeXml)
        {
            if (!string.IsNullOrWhiteSpace(blueThemeXml))
                _blueTheme = ThemeManager.Current.AddLibraryTheme(
                    new LibraryTheme(new Uri(blueThemeXml), MahAppsLibraryThemeProvider.DefaultInstance));
            if (!string.IsNullOrWhiteSpace(darkThemeXml))
                _darkTheme = ThemeManager.Current.AddLibraryTheme(
                    new LibraryTheme(new Uri(darkThemeXml), MahAppsLibraryThemeProvider.DefaultInstance));
            if (!string.IsNullOrWhiteSpace(lightThemeXml))
                _lightTheme = ThemeManager.Current.AddLibraryTheme(
                    new LibraryTheme(new Uri(lightThemeXml), MahAppsLibraryThemeProvider.DefaultInstance));
        }

        /// <summary>
        /// Any exception raised synchronously by SwitchTheme becomes a false result instead of
        /// propagating.
        /// </summary>
        public bool BlueTheme()
        {
            try
            {
                SwitchTheme(_blueTheme);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public bool DarkTheme()
        {
            try
            {
                SwitchTheme(_darkTheme);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Falls back to "BlueTheme" when the key is absent from the loaded config.
        /// </summary>
        public string GetCurrentTheme()
        {
            return GTGlobals.Config.Get("theme", "BlueTheme");
        }

        public bool LightTheme()
        {
            try
            {
                SwitchTheme(_lightTheme);
            }
            catch
            {
                return false;
            }

            return true;
        }

        internal void SetDefaultTheme()
        {
            var theme = GetCurrentTheme();
            switch (theme)
            {
                case "BlueTheme":
                    BlueTheme();
                    return;
                case "LightTheme":
                    LightTheme();
                    return;
                // Any stored name other than the two exact, case-sensitive matches above,
                // including an unknown one, selects the dark theme.
                default:
                    DarkTheme();
                    return;
            }
        }

        private void SwitchTheme(Theme theme)
        {
            // CheckBeginInvokeOnUI runs the change at once on the UI thread but only queues it
            // from other threads, so an error raised later on the dispatcher never reaches the
            // caller's catch.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () => ThemeManager.Current.ChangeTheme(System.Windows.Application.Current, theme));
            // The stored name is the theme's own Name, which matches the cases in SetDefaultTheme
            // only if the theme XAML uses those names.
            GTGlobals.Config.Set("theme", theme.Name);
        }
    }
}
