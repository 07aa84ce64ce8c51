/*
 * Sets up the application at startup: the dispatcher helper, the default language, the theme
 * accents and base themes, the default theme, and a handler that announces shutdown and then ends
 * the process. GTGlobals holds one configuration, created on first access.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MahApps.Metro;
using RENNELIO.Config;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.Themes;

namespace RENNELIO
{
    public class GTGlobals
    {
        private static GTConfig _config;

        protected GTGlobals() { }

        public static GTConfig Config => _config ?? (_config = new GTConfig());
    }

    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            DispatcherHelper.Initialize();
            GTLangUtil.SetDefaultLanguage();
            // The accents and base themes that GTThemeSwitcher combines, from Themes/.
            foreach (var accent in new[] { "BlueTheme", "LightTheme" })
                ThemeManager.AddAccent(accent, new Uri("pack://application:,,,/Themes/" + accent + ".xaml"));
            foreach (var theme in new[] { "BaseLight", "BaseDark" })
                ThemeManager.AddAppTheme(theme, new Uri("pack://application:,,,/Themes/" + theme + ".xaml"));
            // Runs after the accents and base themes are registered, because the switcher combines
            // them.
            GTThemeSwitcher.SetDefaultTheme();
            Messenger.Default.Register<GTShutdownMessage>(this, CloseApplication);
            base.OnStartup(e);
        }

        private static void CloseApplication(GTShutdownMessage obj)
        {
            // Listeners handle the pre-shutdown message during Send, before the process exits with
            // code 0.
            Messenger.Default.Send(new GTPreShutdownMessage());
            System.Environment.Exit(0);
        }
    }
}
