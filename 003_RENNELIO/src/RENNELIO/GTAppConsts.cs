/*
 * Collects application-wide string constants: the display name, abbreviation and title,
 * configuration keys for language and theme, the three theme identifiers, and the globalization
 * directory name.
 */
namespace RENNELIO
{
    public static class GTAppConsts
    {
        public const string AppName = "GENIUS TOOLS Material Browser";
        public const string AppAbbreviation = "GTMB";
        public const string AppTitle = "GENIUS TOOLS Material Browser";

        public const string LangConfigKey = "lang";
        public const string ThemeConfigKey = "theme";

        public const string BlueTheme = "BlueTheme";
        public const string LightTheme = "LightTheme";
        public const string DarkTheme = "DarkTheme";

        public const string GlobalizeDir = "i18N";
    }
}
