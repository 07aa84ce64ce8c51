namespace RENNELIO.Resources
{
    /// <summary>
    /// Names of the menu texts. GTMainViewModel takes them with nameof; each is the key of its
    /// text in the language dictionaries (i18N/lang.*.xaml).
    /// </summary>
    internal static class Resources
    {
        internal const string Menu_Home = nameof(Menu_Home);
        internal const string Menu_Home_Tooltip = nameof(Menu_Home_Tooltip);
        internal const string Menu_OpenHelp = nameof(Menu_OpenHelp);
        internal const string Menu_OpenHelp_Tooltip = nameof(Menu_OpenHelp_Tooltip);
        internal const string Menu_OpenSupport = nameof(Menu_OpenSupport);
        internal const string Menu_OpenSupport_Tooltip = nameof(Menu_OpenSupport_Tooltip);
    }
}
