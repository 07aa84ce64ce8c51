/*
 * Hosts a MahApps hamburger menu whose page content comes from a navigation frame kept statically
 * in GTCompareNavigation. The frame is created and hooked up when the window initializes, and it
 * is pointed at the project information page on the first Loaded event. After each navigation, the
 * page is copied into the menu, the menu selection is synchronised and the back button is shown or
 * hidden. Clicking a menu item either navigates or runs its command, and closing the window only
 * hides it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls;
using Shared;
using Shared.AppStatus;
using Shared.Messages;
using Shared.Navigation;
using Shared.ViewModel;

namespace GARDENOR {
    public partial class AnalyzeMainWindow
    {
        /// <summary>
        /// Last item that started a navigation; after a command-only click the selection is set
        /// back to it.
        /// </summary>
        private GTMenuItem _currentSelectedMenuItem;
        
        /// <summary>
        /// Static, so each new window replaces the model and registry set by any earlier instance.
        /// </summary>
        public static GTCreoInfoViewModel Model { get; private set; }
        public static GTProjectRegistry Registry { get; private set; }
        
        public AnalyzeMainWindow(GTCreoInfoViewModel model, GTProjectRegistry registry)
        {
            InitializeComponent();
            Width = 1120;
            
            Model = model;
            Registry = registry;
            
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                Style = (Style) FindResource("GTConfigWindowStyle");
                StarterWindowImage.Visibility = Visibility.Hidden;
                ConfigWindowImage.Visibility = Visibility.Visible;
            }
            
            BorderTop.BorderBrush = new SolidColorBrush(Color.FromArgb(0xFF, 62, 78, 104));
            
            // Admin windows ignore StartMinimized and always open centred on screen.
            if (GTGlobals.AppStatus.Contains(GTAppStates.StartMinimized) && !GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                WindowState = WindowState.Minimized;
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.StartMinimized, null));
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
        
        private void GoBack_OnClick(object sender, RoutedEventArgs e)
        {
            GTCompareNavigation.GoBack();
        }

        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            var item = e.InvokedItem as GTMenuItem;
            // A null or non-GTMenuItem item takes the else branch, where the null checks skip the
            // command and only reset the selection.
            if (item?.IsNavigation ?? false)
            {
                _currentSelectedMenuItem = item;
                GTCompareNavigation.Navigate(item.NavigationDestination, item);
            }
            else
            {
                var command = item?.Command;

                // Commands are asked and run with an empty string as their parameter.
                if (command?.CanExecute("") ?? false)
                    command.Execute("");
                // Command items must not stay highlighted, so the selection goes back to the last
                // navigation item.
                HamburgerMenuControl.SelectedItem = _currentSelectedMenuItem;
                HamburgerMenuControl.SelectedOptionsItem = null;
            }

            HamburgerMenuControl.IsPaneOpen = false;
        }

        /// <summary>
        /// Runs before Loaded, so the frame and its Navigated handler exist before the start page
        /// navigation.
        /// </summary>
        private void MetroWindow_Initialized(object s, EventArgs e)
        {
            GTCompareNavigation.Frame = new Frame {NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden};
            GTCompareNavigation.Frame.Navigated += SplitViewFrame_OnNavigated;
            Loaded += NavigateStartPage;
        }
        
        private void NavigateStartPage(object sender, RoutedEventArgs e)
        {
            GTCompareNavigation.Navigate(new Uri("Shared/DApp/Creo/Definitions/ConfigValidation/UI/GTProjectInformation.xaml", UriKind.RelativeOrAbsolute), null);
            // Unsubscribing limits the start page navigation to the first Loaded event.
            Loaded -= NavigateStartPage;
        }

        private void SplitViewFrame_OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            HamburgerMenuControl.Content = e.Content;
            // ExtraData is the menu item passed to Navigate; when it is null, as for the start
            // page, the item is looked up by Uri. The DataContext must be a
            // GTAnalyzeCreoMainViewModel or the cast throws.
            HamburgerMenuControl.SelectedItem = e.ExtraData ?? ((GTAnalyzeCreoMainViewModel) DataContext).GetItem(e.Uri);
            HamburgerMenuControl.SelectedOptionsItem = e.ExtraData ?? ((GTAnalyzeCreoMainViewModel) DataContext).GetOptionsItem(e.Uri);
            
            GoBackButton.Visibility = GTCompareNavigation.Frame.CanGoBack ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps this window instance, so hiding it lets it be shown again
            // later.
            e.Cancel = true;
            Hide();
        }

        ~AnalyzeMainWindow()
        {
            // The handler is removed on the UI thread, and every exception is swallowed because an
            // exception escaping a finalizer ends the process.
            try { DispatcherHelper.CheckBeginInvokeOnUI(() => { GTCompareNavigation.Frame.Navigated -= SplitViewFrame_OnNavigated; }); } catch {}
        }
    }
}
