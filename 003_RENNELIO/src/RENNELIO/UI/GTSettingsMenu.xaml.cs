/*
 * Code-behind for the settings menu. On construction it checks the language and theme items from
 * the stored config. Clicking a language or theme item applies the choice named by that item's
 * Name. Language changes are broadcast through the default messenger, and the close item
 * broadcasts a shutdown message. Failures in the click handlers are swallowed, so a bad click
 * leaves the menu unchanged rather than throwing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using GT_Material_Browser.ViewModel.Base;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.ViewModel;

namespace RENNELIO.UI
{
    public partial class GTSettingsMenu
    {
        public GTSettingsMenu(){
            InitializeComponent();
            // Both config values must be non-null, and the language value must be at least two
            // characters long. Otherwise Substring throws here, with no catch around the
            // constructor.
            SetLangStates(GTGlobals.Config.Get("lang"));
            SetThemeStates(GTGlobals.Config.Get("theme"));
        }

        private void AddPresetButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throws if the sender is not a FrameworkElement. The empty catch absorbs that.
                var fe = (FrameworkElement) sender;
                if (fe.ContextMenu != null)
                {
                    fe.ContextMenu.IsOpen = true;
                }
            }
            catch
            {
                // ignored
            }
        }

        private void ChangeLang(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clicked item's Name is the language key. If the switch throws, the message
                // below is skipped, so listeners are not told of a change that did not happen.
                GTLangUtil.SwitchLanguage(((MenuItem)e.OriginalSource).Name);
                SendLangMessage();
            }
            catch
            {
                // ignored
            }
        }

        private static void SendLangMessage()
        {
            Messenger.Default.Send(new GTLangChangedMessage());
        }

        private void ChangeTheme(object sender, RoutedEventArgs e)
        {
            try
            {
                var m = (MenuItem) e.OriginalSource;
                GTAbstractMainViewModel.ChangeTheme(m.Name);
                SetThemeStates(m.Name);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Checks only the first two letters, ignoring case. For example, "en-US" checks En, while
        /// "fr" or "de-DE" checks De.
        /// </summary>
        private void SetLangStates(string value)
        {
            if (string.Equals(value.Substring(0, 2), "en", StringComparison.OrdinalIgnoreCase))
            {
                De.IsChecked = false;
                En.IsChecked = true;
            }
            else
            {
                En.IsChecked = false;
                De.IsChecked = true;
            }
        }

        private void SetThemeStates(string value)
        {
            // Keeps exactly one theme item checked. Any value other than "BlueTheme" or
            // "LightTheme", including an unknown name, checks DarkTheme.
            switch (value)
            {
                case "BlueTheme":
                    LightTheme.IsChecked = false;
                    DarkTheme.IsChecked = false;
                    BlueTheme.IsChecked = true;
                    break;
                case "LightTheme":
                    BlueTheme.IsChecked = false;
                    DarkTheme.IsChecked = false;
                    LightTheme.IsChecked = true;
                    break;
                default:
                    LightTheme.IsChecked = false;
                    DarkTheme.IsChecked = true;
                    BlueTheme.IsChecked = false;
                    break;
            }
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // The window does not close itself here. It relies on whatever subscribes to
            // GTShutdownMessage.
            Messenger.Default.Send(new GTShutdownMessage());
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            GTHelp.StartHelp();
        }
    }
}
