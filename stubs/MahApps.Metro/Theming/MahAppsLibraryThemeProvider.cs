// Stand-in for MahApps.Metro (not served here): the library theme provider handed to ControlzEx's
// LibraryTheme by the theme switchers.
using ControlzEx.Theming;

namespace MahApps.Metro.Theming
{
    public class MahAppsLibraryThemeProvider : LibraryThemeProvider
    {
        public static readonly MahAppsLibraryThemeProvider DefaultInstance = new MahAppsLibraryThemeProvider();
    }
}
