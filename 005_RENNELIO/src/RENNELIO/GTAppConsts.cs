/*
 * Collects string constants: the application's name and title, configuration keys for language and
 * theme, the theme names, and the globalization directory name.
 */
namespace RENNELIO
{
    public static class GTAppConsts
    {
        public const string AppName = "GENIUS TOOLS Configuration Utility";
        public const string AppAbbreviation = "GTCU";
        /// <summary>
        /// Equals AppName, so renaming the app also renames the title.
        /// </summary>
        public const string AppTitle = AppName;

        public const string LangConfigKey = "lang";
        public const string ThemeConfigKey = "theme";

        public const string BlueTheme = "BlueTheme";
        public const string LightTheme = "LightTheme";
        public const string DarkTheme = "DarkTheme";

        public const string GlobalizeDir = "i18N";
    }
}
