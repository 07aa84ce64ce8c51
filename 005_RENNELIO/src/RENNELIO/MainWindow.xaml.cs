/*
 * Code-behind for the main window: it owns the navigation frame, mirrors each navigation into the
 * hamburger menu's content and selection, and runs commands for menu items that do not navigate.
 * It listens on the messenger for language and theme changes, which rebuild the settings menu, and
 * for flyout requests, keeping the last request with a callback so FlyoutClosed can answer it.
 * Closing the window becomes a GTShutdownMessage instead of a normal close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using RENNELIO.Navigation;
using RENNELIO.UI;
using RENNELIO.ViewModel;
using MahApps.Metro.Controls;
using cyrevo.Messages;

namespace RENNELIO
{
    public partial class MainWindow
    {
        /// <summary>
        /// Last navigation item chosen, used to restore the menu selection after a command-only
        /// item runs.
        /// </summary>
        private GTMenuItem _currentSelectedMenuItem;
        private GTShowFlyout _flyoutMsg;

        public MainWindow()
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Messenger.Default.Register<GTLangChangedMessage>(this, ReloadSettingsMenu);
            Messenger.Default.Register<GTThemeChangedMessage>(this, ReloadSettingsMenu);
            Messenger.Default.Register<GTShowFlyout>(this, ShowFlyout);
            ReloadSettingsMenu(null);
 
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Setting and then clearing Topmost brings the window to the front on each activation
            // without leaving it always on top.
            this.Topmost = true;
            this.Topmost = false;
        }

        private void GoBack_OnClick(object sender, RoutedEventArgs e)
        {
            GTNavigation.GoBack();
        }

        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            GTMenuItem item = e.InvokedItem as GTMenuItem;

            if (item != null && item.IsNavigation)
            {
                _currentSelectedMenuItem = item;
                GTNavigation.Navigate(item.NavigationDestination, item);
            }
            else
            {
                // Items that do not navigate run their command with an empty string as parameter,
                // but only if the command allows it.
                GTDelegateCommand command = item?.Command;
                if (command != null && command.CanExecute(""))
                {
                    command.Execute("");
                }
                // Selection returns to the last navigation item, so a command entry does not stay
                // highlighted.
                HamburgerMenuControl.SelectedItem = _currentSelectedMenuItem;
                HamburgerMenuControl.SelectedOptionsItem = null;
            }
            HamburgerMenuControl.IsPaneOpen = false;
        }

        private void MetroWindow_Initialized(object s, EventArgs e)
        {
            // The frame must exist before any GTNavigation call; the start page is opened only
            // once the window has loaded.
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
            // A message with a callback is kept for FlyoutClosed; one without content, as from the
            // callback-only constructor, just registers that callback and shows nothing.
            if (msg.Callback != null)
            {
                _flyoutMsg = msg;
                if (msg.Content == null) return;
            }

            switch (msg.Position)
            {
                // Only the top flyout is handled and other positions are ignored; a flyout that
                // must not close on click is pinned.
                case (GTShowFlyout.GTFlyoutPosition.Top):
                    FlyInContentTop.Content = msg.Content;
                    FlyoutTop.IsOpen = msg.Show;
                    FlyoutTop.IsPinned = !msg.CloseOnClick;
                    break;
                default:
                    return;
            }
        }

        private void SplitViewFrame_OnNavigated(object sender, NavigationEventArgs e)
        {
            HamburgerMenuControl.Content = e.Content;
            // ExtraData is the menu item passed by HamburgerMenuControl_OnItemInvoked; for other
            // navigations the item is looked up by URI in the view model, so DataContext must be a
            // GTAbstractMainViewModel.
            HamburgerMenuControl.SelectedItem = e.ExtraData ?? ((GTAbstractMainViewModel)DataContext).GetItem(e.Uri);
            HamburgerMenuControl.SelectedOptionsItem = e.ExtraData ?? ((GTAbstractMainViewModel)DataContext).GetOptionsItem(e.Uri);
            GoBackButton.Visibility = GTNavigation.Frame.CanGoBack ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close is cancelled and replaced by a shutdown message, whose App handler ends
            // the process.
            e.Cancel = true;
            Messenger.Default.Send(new GTShutdownMessage());
        }

        private void FlyoutClosed(object sender, RoutedEventArgs e)
        {
            // The callback runs at most once per stored message, because the field is cleared
            // right after.
            _flyoutMsg?.Callback?.Invoke(_flyoutMsg);
            _flyoutMsg = null;
        }
    }
}
