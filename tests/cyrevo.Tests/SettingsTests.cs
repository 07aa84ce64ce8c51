using System;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Config;
using RENNELIO.Messages;
using RENNELIO.ViewModel;
using Xunit;

namespace cyrevo.Tests
{
    /// <summary>
    /// The program's own settings (language, theme) in config.cfg.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void Settings_SetThenShutdown_AreReadAtNextStart()
        {
            // Under Mono the roaming application data folder is XDG_CONFIG_HOME.
            string home = Path.Combine(Path.GetTempPath(), "gtcu_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                new GTViewModelLocator();
                var config = new GTConfig();
                Assert.Equal("BlueTheme", config.Get("theme"));
                config.Set("lang", "de-DE");
                config.Set("theme", "DarkTheme");

                Messenger.Default.Send(new GTPreShutdownMessage());

                Assert.True(File.Exists(Path.Combine(home, GTConfig.Galrora, GTConfig.GT, "GTCU", GTConfig.ConfigFile)));
                var next = new GTConfig();
                Assert.Equal("de-DE", next.Get("lang"));
                Assert.Equal("DarkTheme", next.Get("theme"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }
    }
}
