/*
 * Switches the MahApps app style between three looks and records the choice under the "theme"
 * config key, which SetDefaultTheme reads back. Blue pairs the BlueTheme accent with the light
 * base. Light and Dark share the LightTheme accent on the light or dark base, so Dark must store
 * its own name afterwards. Each public switch logs any caught exception to the console and returns
 * false.
 */
using System;
using System.Windows;

using GalaSoft.MvvmLight.Threading;

using MahApps.Metro;

namespace RENNELIO.Themes {
    public static class GTThemeSwitcher {
        private const string BaseLight = "BaseLight";
        private const string BaseDark = "BaseDark";

        public static bool BlueTheme ( ) {
            try {
                SwitchTheme ( "BlueTheme", BaseLight );
            } catch ( Exception e ) {
                Console.WriteLine ( e );
                return false;
            }
            return true;
        }

        /// <summary>
        /// Falls back to BlueTheme when the key is missing, matching the default GTConfig seeds.
        /// </summary>
        public static string GetCurrentTheme ( ) {
            return GTGlobals.Config.Get("theme", "BlueTheme");
        }

        public static bool DarkTheme ( ) {
            try {
                SwitchTheme ( "LightTheme", BaseDark );
                // The stored accent alone would start the next run in the light theme.
                GTGlobals.Config.Set("theme", "DarkTheme");
            } catch ( Exception e ) {
                Console.WriteLine ( e );
                return false;
            }
            return true;
        }

        public static bool LightTheme ( ) {
            try {
                SwitchTheme ( "LightTheme", BaseLight );
            } catch ( Exception e ) {
                Console.WriteLine ( e );
                return false;
            }
            return true;
        }

        internal static void SetDefaultTheme ( ) {
            // Any value other than BlueTheme or LightTheme, including the stored "DarkTheme",
            // takes the default branch.
            switch ( GetCurrentTheme ( ) ) {
                case "BlueTheme": {
                        BlueTheme ( );
                        return;
                    }
                case "LightTheme": {
                        LightTheme ( );
                        return;
                    }
                default: {
                        DarkTheme();
                        return;
                    }
            }
        }
        private static void SwitchTheme ( string accent, string theme ) {
            // Runs at once on the UI thread, otherwise it is queued there, and failures in a
            // queued change never reach the callers' catch blocks.
            DispatcherHelper.CheckBeginInvokeOnUI ( ( ) => {
                ThemeManager.ChangeAppStyle ( Application.Current,
                                              ThemeManager.GetAccent ( accent ),
                                              ThemeManager.GetAppTheme ( theme ) );
            } );
            // Stored even before a queued style change has run; DarkTheme then replaces this value
            // with its own name.
            GTGlobals.Config.Set("theme", accent);
        }
    }
}
