using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GT_DBC;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.Themes;

namespace RENNELIO.UI
{
    /// <summary>
    /// Settings menu (GTSettingsMenu.xaml of 003): language, theme, help and close.
    /// </summary>
    public partial class GTSettingsMenu
    {
        public GTSettingsMenu()
        {
            InitializeComponent();
            SetLangStates(GTGlobals.Config.Get("lang"));
            SetThemeStates(GTGlobals.Config.Get("theme"));
        }

        /// <summary>
        /// The Settings item opens its submenu by itself; it has no context menu here.
        /// </summary>
        private void AddPresetButton_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ChangeLang(object sender, RoutedEventArgs e)
        {
            // The item's x:Name, "De" or "En", is the language passed on.
            GTLangUtil.SwitchLanguage(((MenuItem)e.OriginalSource).Name);
            Messenger.Default.Send(new GTLangChangedMessage());
        }

        private void ChangeTheme(object sender, RoutedEventArgs e)
        {
            var name = ((MenuItem)e.OriginalSource).Name;
            switch (name)
            {
                case "DarkTheme":
                    GTThemeSwitcher.DarkTheme();
                    break;
                case "LightTheme":
                    GTThemeSwitcher.LightTheme();
                    break;
                default:
                    GTThemeSwitcher.BlueTheme();
                    break;
            }
            SetThemeStates(name);
        }

        /// <summary>
        /// German unless the language starts with "en".
        /// </summary>
        private void SetLangStates(string value)
        {
            En.IsChecked = value.StartsWith("en", StringComparison.OrdinalIgnoreCase);
            De.IsChecked = !En.IsChecked;
        }

        private void SetThemeStates(string value)
        {
            BlueTheme.IsChecked = value == "BlueTheme";
            LightTheme.IsChecked = value == "LightTheme";
            DarkTheme.IsChecked = !BlueTheme.IsChecked && !LightTheme.IsChecked;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShutdownMessage());
        }

        /// <summary>
        /// Opens the usage help in the browser that is associated with html files.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            GTHelpUtil.htmlHelp(GTHelpUtil.helpGen(false, GTStartPage.help, GTStartPage.index, GTStartPage.query));
        }
    }
}
