/*
 * Applies one of three MahApps app styles and records the choice under "theme" in
 * GTGlobals.Config, so SetDefaultTheme can restore it on the next start. Each switch pairs an
 * accent name with a base theme: BlueTheme with BaseLight, and LightTheme with either BaseLight or
 * BaseDark.
 */
using System;
using MahApps.Metro;
using GalaSoft.MvvmLight.Threading;
using System.Windows;
using RENNELIO.Config;

namespace RENNELIO.Themes
{
    public static class GTThemeSwitcher
    {
        private const string BaseLight = "BaseLight";
        private const string BaseDark = "BaseDark";

        /// <summary>
        /// Returns false and writes the exception to the console instead of throwing; the other two
        /// switches do the same.
        /// </summary>
        public static bool BlueTheme()
        {
            try
            {
                SwitchTheme("BlueTheme", BaseLight);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the Name of the currently active Theme as used by MahApps from 'GTGlobals.Config'
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentTheme()
        {
            // Falls back to "BlueTheme" when no theme was stored.
            return GTGlobals.Config.Get("theme", "BlueTheme");
        }


        public static bool DarkTheme()
        {
            try
            {
                SwitchTheme("LightTheme", BaseDark);
                // The stored accent alone would start the next run in the light theme.
                GTGlobals.Config.Set("theme", "DarkTheme");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        public static bool LightTheme()
        {
            try
            {
                SwitchTheme("LightTheme", BaseLight);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return false;
            }
        }

        internal static void SetDefaultTheme()
        {
            string currentTheme = GetCurrentTheme();

            // "DarkTheme" and any unknown name both end in the dark style.
            switch (currentTheme)
            {
                case "BlueTheme":
                    BlueTheme();
                break;
                case "LightTheme":
                    LightTheme();
                    break;
                default:
                    DarkTheme();
                    break;
            }
        }

        private static void SwitchTheme(string accent, string theme)
        {
            // Runs the style change at once if already on the UI thread, otherwise queues it
            // there, so the setting below may be stored before the new style is shown.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () => ThemeManager.ChangeAppStyle(Application.Current, ThemeManager.GetAccent(accent), ThemeManager.GetAppTheme(theme)));
            GTGlobals.Config.Set("theme", accent);
        }



    }



    
}
