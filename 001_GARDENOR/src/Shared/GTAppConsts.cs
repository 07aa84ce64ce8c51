/*
 * Holds fixed values shared across the application: the product name, the relative database
 * folder, the configuration keys and values for language and theme, two strings named Pwd and
 * Pwd2, and a list of folder names.
 */
using System.Collections.Generic;

namespace Shared
{
    public static class GTAppConsts
    {
        public const string AppName = "GENIUS TOOLS Starter";
        public const string Deprecated = "DEPRECATED";
        public const string GardenorDbDir = @"configuration\database";
        public const string LangConfigKey = "lang";
        public const string LightTheme = "LightTheme";
        public const string DarkTheme = "DarkTheme";
        public const string ThemeConfigKey = "theme";
        public const string Pwd = "<PASSWORD_PLACEHOLDER_1>";
        public const string Pwd2 = "<PASSWORD_PLACEHOLDER_2>";
        /// <summary>
        /// readonly fixes only the reference; the list itself can still be changed by any caller.
        /// </summary>
        public static readonly List<string> KnownFolder = new()
        {
            "_Images",
            "_Information",
            "apps",
            "configuration",
            "data",
            "i18N",
            "software",
            "userdata"
        };
    }
}
