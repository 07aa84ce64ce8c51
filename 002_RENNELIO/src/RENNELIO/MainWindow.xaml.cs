using System;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using RENNELIO.UI;

namespace RENNELIO
{
    /// <summary>
    /// Main window of GT_DBC: the settings menu, the start page and the status bar.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            Messenger.Default.Register<GTLangChangedMessage>(this, ReloadSettingsMenu);
            ReloadSettingsMenu(null);
            // The page switches to its lang when it is built, so the saved language is handed on.
            GTStartPage.lang = GTGlobals.Config.Get("lang", "de").StartsWith("de", StringComparison.OrdinalIgnoreCase) ? "german" : "usascii";
            PageFrame.Navigate(new GTStartPage());
        }

        public void ReloadSettingsMenu(object obj)
        {
            SettingsMenu.Content = new GTSettingsMenu();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled; the shutdown message saves the settings and ends the process.
            e.Cancel = true;
            Messenger.Default.Send(new GTShutdownMessage());
        }
    }
}
