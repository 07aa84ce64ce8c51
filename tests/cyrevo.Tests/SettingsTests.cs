using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.ViewModel;
using Xunit;

namespace cyrevo.Tests
{
    /// <summary>
    /// The program's own settings in config.cfg, saved at shutdown and read at the next start.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void Language_OfTheFirstStart_IsSavedAtShutdown_AndKeptAtTheNextStart()
        {
            // Under Mono the roaming application data folder is XDG_CONFIG_HOME.
            string home = Path.Combine(Path.GetTempPath(), "gtcu_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            var config = typeof(GTGlobals).GetField("_config", BindingFlags.Static | BindingFlags.NonPublic);
            var kept = config.GetValue(null);
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // App.OnStartup: SetDefaultLanguage keeps the culture's language in the settings,
                // then loads its dictionary through WPF. App.xaml's locator serves the shutdown
                // message.
                config.SetValue(null, null);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Throws<NotSupportedException>(() => GTLangUtil.SetDefaultLanguage());
                new GTViewModelLocator();
                // As App.CloseApplication before the process ends.
                Messenger.Default.Send(new GTPreShutdownMessage());

                config.SetValue(null, null);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Equal("de-DE", GTLangUtil.GetCurrentCultureName());
            }
            finally
            {
                config.SetValue(null, kept);
                Thread.CurrentThread.CurrentUICulture = culture;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }
    }
}
