/*
 * Hosts the hamburger menu and the page frame, and reacts to messages. A menu item either
 * navigates the shared GTNavigation frame or runs a command. Each navigation updates the menu
 * selection and the back button. Closing the window is cancelled and becomes a shutdown message.
 * Flyout requests fill the top flyout, and a request that carries a callback has it invoked when
 * the flyout closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using RENNELIO.Messages;
using RENNELIO.Navigation;
using RENNELIO.UI;
using RENNELIO.ViewModel;

namespace RENNELIO
{
    /// <summary>
    /// Main window (MainWindow.xaml of 005): menu, settings menu, top flyout and the page frame.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// The last navigation item chosen from the menu, selected again after a command item runs;
        /// null until the first menu navigation.
        /// </summary>
        private GTMenuItem _currentSelectedMenuItem;
        /// <summary>
        /// The message whose callback runs when the flyout closes; the next message with a callback
        /// replaces it.
        /// </summary>
        private GTShowFlyout _flyoutMsg;

        public MainWindow()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Messenger.Default.Register<GTLangChangedMessage>(this, ReloadSettingsMenu);
            Messenger.Default.Register<GTShowFlyout>(this, ShowFlyout);
            // Builds the settings menu once at start; the language-change registration rebuilds it
            // on each switch.
            ReloadSettingsMenu(null);
        }

        private void GoBack_OnClick(object sender, RoutedEventArgs e)
        {
            GTNavigation.GoBack();
        }

        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            GTMenuItem item = e.InvokedItem as GTMenuItem;

            // Navigation items become the current selection; command items run and the selection
            // returns to the last navigation item.
            if (item != null && item.IsNavigation)
            {
                _currentSelectedMenuItem = item;
                GTNavigation.Navigate(item.NavigationDestination, item);
            }
            else
            {
                GTDelegateCommand command = item?.Command;
                // Commands get an empty string as their parameter; GTDelegateCommand ignores it
                // and is always executable.
                if (command != null && command.CanExecute(""))
                {
                    command.Execute("");
                }
                HamburgerMenuControl.SelectedItem = _currentSelectedMenuItem;
                // Clears the options selection so that the invoked command item does not stay
                // selected.
                HamburgerMenuControl.SelectedOptionsItem = null;
            }
            HamburgerMenuControl.IsPaneOpen = false;
        }

        private void MetroWindow_Initialized(object s, EventArgs e)
        {
            // The Frame must exist before the start page is built, which hooks its navigation.
            GTNavigation.Frame = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
            GTNavigation.Frame.Navigated += SplitViewFrame_OnNavigated;
            Loaded += (sender, args) =>
            {
                GTNavigation.Navigate(new Uri("UI/GTStartPage.xaml", UriKind.RelativeOrAbsolute));
            };
        }

        public void ReloadSettingsMenu(object obj)
        {
            SettingsMenu.Content = new GTSettingsMenu();
        }

        private void ShowFlyout(GTShowFlyout msg)
        {
            if (msg.Callback != null)
            {
                _flyoutMsg = msg;
                // A message with a callback but no content only stores the callback and leaves the
                // flyout unchanged.
                if (msg.Content == null) return;
            }

            // Only the top position is handled; messages for other positions show nothing.
            if (msg.Position == GTShowFlyout.GTFlyoutPosition.Top)
            {
                FlyInContentTop.Content = msg.Content;
                FlyoutTop.IsOpen = msg.Show;
                // Pinned when CloseOnClick is false, so clicking outside does not close the
                // flyout.
                FlyoutTop.IsPinned = !msg.CloseOnClick;
            }
        }

        private void SplitViewFrame_OnNavigated(object sender, NavigationEventArgs e)
        {
            HamburgerMenuControl.Content = e.Content;
            // ExtraData is the menu item that a menu navigation passed to Navigate; for other
            // navigation the view model looks the item up by the page URI.
            HamburgerMenuControl.SelectedItem = e.ExtraData ?? ((GTAbstractMainViewModel)DataContext).GetItem(e.Uri);
            HamburgerMenuControl.SelectedOptionsItem = e.ExtraData ?? ((GTAbstractMainViewModel)DataContext).GetOptionsItem(e.Uri);
            // The back button is shown only while the frame has history.
            GoBackButton.Visibility = GTNavigation.Frame.CanGoBack ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Keeps the window open; the shutdown message makes App send the pre-shutdown message
            // and then exit the process.
            e.Cancel = true;
            Messenger.Default.Send(new GTShutdownMessage());
        }

        private void FlyoutClosed(object sender, RoutedEventArgs e)
        {
            // Runs the stored callback once, with its own message, then drops it.
            _flyoutMsg?.Callback?.Invoke(_flyoutMsg);
            _flyoutMsg = null;
        }
    }
}
