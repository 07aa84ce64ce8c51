/*
 * Code-behind for the settings menu. The constructor reads the stored "lang" and "theme" config
 * values to set the check marks of the language and theme menu items. A language click switches
 * the language and then broadcasts GTLangChangedMessage so bound menu items re-read their
 * translated text. A theme click applies the theme through GTAbstractMainViewModel.ChangeTheme and
 * then refreshes the check marks and the colours of ConfigOptions.Collection. Close broadcasts a
 * shutdown message, and Help opens the help.
 */
using System;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using cyrevo;
using cyrevo.Util;
using static RENNELIO.UI.GTStartPage;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ContextMenu = System.Windows.Controls.ContextMenu;
using MenuItem = System.Windows.Controls.MenuItem;
using UIElement = System.Windows.UIElement;

namespace RENNELIO.UI
{
    public partial class GTSettingsMenu
    {
        public GTSettingsMenu()
        {
            InitializeComponent();
            // Only the first two characters of the stored language value are looked at; see
            // SetLangStates.
            SetLangStates(GTGlobals.Config.Get("lang"));
            SetThemeStates(GTGlobals.Config.Get("theme"));
        }

        /// <summary>
        /// Opens the context menu attached to addButton as a drop-down; if none is attached nothing
        /// happens, and any exception is swallowed.
        /// </summary>
        private void AddPresetButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (addButton.ContextMenu != null) addButton.ContextMenu.IsOpen = true;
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
                // The clicked item's Name is passed on as the language identifier, so the XAML
                // names of the language items are what select the language; a source that is not a
                // MenuItem makes the cast throw, which is swallowed.
                GTLangUtil.SwitchLanguage(((MenuItem) e.OriginalSource).Name);
                // Sent only after the switch succeeded, so listeners such as GTMenuItem read
                // translations of the new language.
                Messenger.Default.Send(new GTLangChangedMessage());
            }
            catch
            {
                // ignored
            }
        }

        private void ChangeTheme(object sender, RoutedEventArgs e)
        {
            try
            {
                // The item's Name doubles as the theme name and must match the strings
                // "BlueTheme", "LightTheme" and "DarkTheme" compared in SetThemeStates and
                // OnTheme.
                var name = ((MenuItem) e.OriginalSource).Name;
                GTAbstractMainViewModel.ChangeTheme(name);
                SetThemeStates(name);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The value needs at least two characters or Substring throws. The comparison ignores
        /// case, so "de-DE" or "DE" select German and anything else, e.g. "en-US", selects English.
        /// LangPath is resolved from the gt_binpath config value: with "C:\tools\bin" it becomes
        /// "C:\tools\help\de", because GetFullPath collapses the "..".
        /// </summary>
        private void SetLangStates(string value)
        {
            if (string.Equals(value.Substring(0, 2), "de", StringComparison.OrdinalIgnoreCase))
            {
                De.IsChecked = true;
                En.IsChecked = false;
                GTConfigHandler.LangPath = Path.GetFullPath(
                    Path.Combine(GTConfigHandler.CfgValReader(@"gt_binpath"), @"..\help\de"));
            }
            else
            {
                En.IsChecked = true;
                De.IsChecked = false;
                GTConfigHandler.LangPath = Path.GetFullPath(
                    Path.Combine(GTConfigHandler.CfgValReader(@"gt_binpath"), @"..\help\en"));
            }
        }

        public void SetThemeStates(string value)
        {
            // CheckBeginInvokeOnUI runs the action directly on the UI thread or queues it there
            // otherwise, since check marks and brushes belong to UI objects.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                switch (value)
                {
                    // Exactly one theme item ends up checked; any value other than "BlueTheme" or
                    // "LightTheme", including "DarkTheme", falls into the dark branch.
                    case"BlueTheme":
                        LightTheme.IsChecked = false;
                        DarkTheme.IsChecked = false;
                        BlueTheme.IsChecked = true;
                        foreach (var option in ConfigOptions.Collection)
                        {
                            // The option's value is lower-cased before its regular-expression
                            // check; a passing value gets black text, and white when selected.
                            if (option.CheckRegExp(option.Value.ToLower()))
                            {
                                option.ValueForeground = Brushes.Black;
                                option.ValueForegroundSelected = Brushes.White;
                            }
                            else
                            {
                                // A value failing its check is drawn pure red (255, 0, 0) whether
                                // selected or not, in every theme.
                                option.ValueForegroundSelected =
                                    new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));
                                option.ValueForeground = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));
                            }
                        }

                        break;
                    case "LightTheme":
                        BlueTheme.IsChecked = false;
                        DarkTheme.IsChecked = false;
                        LightTheme.IsChecked = true;
                        foreach (var option in ConfigOptions.Collection)
                        {
                            if (option.CheckRegExp(option.Value.ToLower()))
                            {
                                option.ValueForeground = Brushes.Black;
                                option.ValueForegroundSelected = Brushes.White;
                            }
                            else
                            {
                                option.ValueForegroundSelected =
                                    new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));
                                option.ValueForeground = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));
                            }
                        }

                        break;
                    default:
                        LightTheme.IsChecked = false;
                        DarkTheme.IsChecked = true;
                        BlueTheme.IsChecked = false;
                        foreach (var option in ConfigOptions.Collection)
                        {
                            if (option.CheckRegExp(option.Value.ToLower()))
                            {
                                // On the dark theme a valid value is white in both states, unlike
                                // the black unselected text of the other two themes.
                                option.ValueForeground = Brushes.White;
                                option.ValueForegroundSelected = Brushes.White;
                            }
                            else
                            {
                                option.ValueForegroundSelected =
                                    new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));
                                option.ValueForeground = new SolidColorBrush(Color.FromRgb(byte.MaxValue, 0, 0));
                            }
                        }

                        break;
                }
            });
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Shutting down is left to whoever handles GTShutdownMessage.
            Messenger.Default.Send(new GTShutdownMessage());
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            GTHelpUtil.OpenHelp();
        }
    }
}
