/*
 * Hosts the main shell and drives its start-up. The constructor restores the saved size, applies
 * admin styling and start state, and subscribes to messenger messages. Initialization creates the
 * navigation frame, and Loaded opens the admin or starter start page. After the first render,
 * projects load directly, or after a hotline login dialog when that argument is given. Navigation
 * events keep the hamburger menu's selection and back button in step with the frame, and closing
 * is turned into minimizing or a shutdown message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI;
using GARDENOR.Core;
using GARDENOR.Starter.UI;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Navigation;
using Shared.ViewModel;
using MessageBox = System.Windows.MessageBox;
using TextBox = System.Windows.Controls.TextBox;

namespace GARDENOR
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Config keys under which the window size is saved by SaveSizeChanged and read back by
        /// RestoreSizeFromConfig.
        /// </summary>
        private const string CustomHeight = "wnd_height";
        private const string CustomWidth = "wnd_width";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public MainWindow()
        {
            InitializeComponent();
            // The size is restored before anything else, so the admin style and start state below
            // apply to the restored dimensions.
            RestoreSizeFromConfig();
            GTAbstractGlobals.BaseUri = BaseUriHelper.GetBaseUri(this);
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                Style = (Style) FindResource("GTConfigWindowStyle");
                StarterWindowImage.Visibility = Visibility.Collapsed;
                ConfigWindowImage.Visibility = Visibility.Visible;
            }
            // Starting minimized only applies outside admin mode, and the status is removed at
            // once, so it takes effect a single time.
            if (GTGlobals.AppStatus.Contains(GTAppStates.StartMinimized) && !GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                WindowState = WindowState.Minimized;
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.StartMinimized));
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // This runs once, after the first render, and unhooks itself so later renders do not
            // load projects again.
            ContentRendered += CheckSwitchToLocal;
            Messenger.Default.Register<GTWindowStateMessage>(this, ChangeWindowState);
            Messenger.Default.Register<GTShowFlyout>(this, ShowFlyout);
            Messenger.Default.Register<GTAppStatusChangedMessage>(this, AfterAppStatusChanged);
            Messenger.Default.Register<GTLangChangedMessage>(this, ReloadSettingsMenu);
            Messenger.Default.Register<GTThemeChangedMessage>(this, ReloadSettingsMenu);
            Messenger.Default.Register<GTShowAppInformation>(this, ShowAppInformation);
            // The menu is filled once at start; later reloads come from the language and theme
            // messages registered above.
            ReloadSettingsMenu();
            Topmost = false;
        }

        private void AfterAppStatusChanged(GTAppStatusChangedMessage msg)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      // Border colour priority: UnderConstruction wins,
                                                      // then SyncDisabled, then the default brush. For
                                                      // example, with both statuses set, the
                                                      // UnderConstruction brush is used.
                                                      SolidColorBrush staticBrush = GTGlobals.AppStatus.Contains(GTAppStates.SyncDisabled)
                                                                                        ? new SolidColorBrush(Color.FromArgb(255, 255, 0, 26))
                                                                                        : new SolidColorBrush(Color.FromArgb(255, 62, 78, 104));
                                                      SolidColorBrush brush = GTGlobals.AppStatus.Contains(GTAppStates.UnderConstruction)
                                                                                  ? new SolidColorBrush(Color.FromArgb(255, 255, 191, 0))
                                                                                  : staticBrush;
                                                      BorderTop.BorderBrush = brush;
                                                  });
        }

        /// <summary>
        /// Without a state (a second start hands over to this one) the window comes to the front;
        /// with one it takes that state, e.g. minimised after a project start. Senders may be off
        /// the UI thread.
        /// </summary>
        private void ChangeWindowState(GTWindowStateMessage obj)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      if (obj.State != null) WindowState = obj.State.Value;
                                                      else
                                                      {
                                                          if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
                                                          Activate();
                                                      }
                                                  });
        }

        private void CheckSwitchToLocal(object sender, System.EventArgs e)
        {
            // With the gardenor:hotline argument, projects load only after the login dialog finishes,
            // from ShowLoginAsync or PasswordWrongAsync, so LoadProjects is not called here.
            if (GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:hotline")) ShowLoginAsync().ConfigureAwait(true);
            else LoadProjects();
            // Unsubscribing makes the login-or-load step happen only on the first ContentRendered.
            ContentRendered -= CheckSwitchToLocal;
        }

        private void GoBack_OnClick(object sender, RoutedEventArgs e)
        {
            GTNavigation.GoBack();
        }

        /// <summary>
        /// Handles invocations arriving as routed button clicks, whose menu item is the button's
        /// DataContext. Only navigation items navigate, but every click clears the options
        /// selection and closes the pane.
        /// </summary>
        private void HamburgerMenuControl_OnItemInvoked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is Button button && button.DataContext is GTMenuItem itm && itm.IsNavigation) 
                GTNavigation.Navigate(itm.NavigationDestination, itm);
            HamburgerMenuControl.SelectedOptionsIndex = -1;
            HamburgerMenuControl.IsPaneOpen = false;
        }

        /// <summary>
        /// Handles the hamburger menu's own ItemInvoked event, where the item comes from the event
        /// arguments instead of a button.
        /// </summary>
        private void HamburgerMenuControl_OnItemInvoked(object sender, HamburgerMenuItemInvokedEventArgs e)
        {
            if (e.InvokedItem is GTMenuItem itm && itm.IsNavigation) 
                GTNavigation.Navigate(itm.NavigationDestination, itm);
            HamburgerMenuControl.SelectedOptionsIndex = -1;
            // When an options item was invoked, the main selection is restored from the sender, or
            // set to 0 when the sender is not a HamburgerMenu.
            if (e.IsItemOptions) HamburgerMenuControl.SelectedIndex = (sender as HamburgerMenu)?.SelectedIndex ?? 0;
            HamburgerMenuControl.IsPaneOpen = false;
        }

        /// <summary>
        /// The rendered message is sent before the load request, so receivers learn the window is
        /// ready before projects are requested.
        /// </summary>
        private static void LoadProjects()
        {
            Messenger.Default.Send(new GTWindowRenderedMessage());
            Messenger.Default.Send(new GTLoadProjectsMessage());
        }

        private void MetroWindow_Initialized(object s, EventArgs e)
        {
            // The shared navigation frame is created here with its built-in navigation UI hidden;
            // back navigation goes through GoBackButton instead.
            GTNavigation.Frame = new Frame
                                 {
                                     NavigationUIVisibility = NavigationUIVisibility.Hidden
                                 };
            GTNavigation.Frame.Navigated += SplitViewFrame_OnNavigated;
            // The start page is chosen by admin status at initialization, and each Loaded handler
            // removes itself so it navigates only once.
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin)) Loaded += NavigateAdminStartPage;
            else Loaded += NavigateAppStartPage;
        }

        private void NavigateAdminStartPage(object sender, RoutedEventArgs e)
        {
            GTNavigation.Navigate(new Uri("Configurator/UI/GTConfigGlobal.xaml", UriKind.RelativeOrAbsolute), null);
            Loaded -= NavigateAdminStartPage;
        }

        private void NavigateAppStartPage(object sender, RoutedEventArgs e)
        {
            GTNavigation.Navigate(new Uri("Starter/UI/GTUserClient.xaml", UriKind.RelativeOrAbsolute), null);
            Loaded -= NavigateAppStartPage;
        }

        /// <summary>
        /// Runs after any failed or cancelled hotline login: it shows the notice, clears the
        /// hotline status and flag, and then loads projects in normal mode.
        /// </summary>
        private async Task PasswordWrongAsync()
        {
            MetroDialogSettings dialogSettings = new MetroDialogSettings()
                                                 {
                                                     ColorScheme = MetroDialogColorScheme.Theme
                                                 };
            await DialogManager.ShowMessageAsync(this, "Unauthorized", "Switch back to normal", MessageDialogStyle.Affirmative, dialogSettings);
            Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.Hotline));
            GTAbstractGlobals.IsHotlineMode = false;
            LoadProjects();
        }

        private static void PrepareHotlineMode()
        {
            // The Hotline status is added before the default theme is set, so status listeners
            // already see hotline mode when the theme changes.
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.Hotline));
            Logger.Info("Setting hotline theme");
            GTAbstractGlobals.ThemeManager.SetDefaultTheme();
        }

        private void ReloadSettingsMenu(GTThemeChangedMessage obj)
        {
            ReloadSettingsMenu();
        }

        private void ReloadSettingsMenu(GTLangChangedMessage obj)
        {
            ReloadSettingsMenu();
        }

        /// <summary>
        /// The settings content is rebuilt from new controls so a language or theme change is
        /// shown. Outside admin mode, support is shown only when PaaDisableSupport is Inherit or
        /// No.
        /// </summary>
        private void ReloadSettingsMenu()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      if (GTGlobals.AppStatus.Contains(GTAppStates.Admin)) SettingsMenu.Content = new GTAdminSettingsMenu();
                                                      else
                                                      {
                                                          SettingsMenu.Content = new GTStarterSettingsMenu();
                                                          Messenger.Default.Send(new GTShowSupport(GTGlobals.SystemEnv.PaaDisableSupport == GTYesNo.Inherit || GTGlobals.SystemEnv.PaaDisableSupport == GTYesNo.No));
                                                          Personalize.Content = new GTStarterUnitSettings();
                                                      }
                                                  });
        }

        private void RestoreSizeFromConfig()
        {
            // Missing or non-numeric values throw and are ignored, which leaves the size from
            // XAML. Parsing uses the current culture, as does ToString in SaveSizeChanged.
            try
            {
                double oldHeight = double.Parse(GTAbstractGlobals.Config.Get(CustomHeight));
                double oldWidth = double.Parse(GTAbstractGlobals.Config.Get(CustomWidth));
                // If either dimension is below 50, both are skipped; for example, a saved height
                // of 30 with width 900 keeps the XAML size.
                if (oldHeight < 50 || oldWidth < 50) return;
                Height = oldHeight;
                Width = oldWidth;
            }
            catch
            {
                // ignored
            }
        }

        private void SaveSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sizes of 50 or less are removed instead of saved, so a collapsed window is not
            // restored on the next start.
            if (ActualHeight > 50) GTAbstractGlobals.Config.Set(CustomHeight, ActualHeight.ToString());
            else GTAbstractGlobals.Config.Remove(CustomHeight);
            if (ActualWidth > 50) GTAbstractGlobals.Config.Set(CustomWidth, ActualWidth.ToString());
            else GTAbstractGlobals.Config.Remove(CustomWidth);
        }

        /* ---------------------
         * FlyOut Functions
         * ---------------------
         */
        private void ShowAppInformation(GTShowAppInformation msg)
        {
            // Nothing happens until ShowFlyout has placed information content in the right flyout.
            if (FlyInContentRight.Content == null) return;
            FlyoutRight.IsOpen = msg.Show;
            // Get UserControl from Flyout
            var control = FlyInContentRight.Content as UserControl;
            // Get MetroTabControl from Usercontrol
            if (!(control?.Content is MetroAnimatedSingleRowTabControl tabControl)) return;
            // Get MetroTabItems from MetroTabControl
            List<MetroTabItem> items = tabControl.FindChildren<MetroTabItem>().ToList();
            // Only the tab at index msg.Tab is selected, and every other tab is deselected; an
            // index outside the list leaves none selected.
            for (int i = 0; i < items.Count; i++)
            {
                items[i].IsSelected = i == msg.Tab;
            }
        }

        private void ShowFlyout(GTShowFlyout msg)
        {
            switch (msg.Position)
            {
                case GTShowFlyout.GTFlyoutPosition.Top:
                    FlyInContentTop.Content = msg.Content;
                    FlyoutTop.IsOpen = msg.Show;
                    break;
                // With an information UI, the right flyout stays as it is here, and
                // ShowAppInformation opens it later on the matching tab.
                case GTShowFlyout.GTFlyoutPosition.Right:
                    FlyInContentRight.Content = msg.InformationUi;
                    if (msg.InformationUi == null)
                        FlyoutRight.IsOpen = msg.Show; // Only show if no UI should be shown
                    break;
            }
            // PostLoad runs after the content is set, for every position, including positions not
            // handled by the switch.
            msg.PostLoad?.Invoke();
        }

        private async Task ShowLoginAsync()
        {
            // Canceling returns a null result, which the check below handles as a failed login.
            LoginDialogData login = await DialogManager.ShowLoginAsync(this, "Login", "Data to login",
                                                                       new LoginDialogSettings()
                                                                       {
                                                                           ColorScheme = MetroDialogOptions.ColorScheme,
                                                                           DialogResultOnCancel = MessageDialogResult.Canceled,
                                                                           InitialUsername = string.Empty,
                                                                           EnablePasswordPreview = false,
                                                                           OwnerCanCloseWithDialog = true,
                                                                           RememberCheckBoxVisibility = Visibility.Collapsed,
                                                                           DefaultButtonFocus = MessageDialogResult.Affirmative,
                                                                           UsernameCharacterCasing = CharacterCasing.Normal
                                                                       });
            // Only this fixed username and password pair enters hotline mode; a wrong entry or
            // cancel falls through to PasswordWrongAsync. Projects load in both cases.
            if (login != null && login.Username == "Hotline" && login.Password == "<hotline-password>")
            {
                PrepareHotlineMode();
                LoadProjects();
            }
            else
            {
                await PasswordWrongAsync();
            }
        }

        private void ShowUserMenu(object sender, RoutedEventArgs e)
        {
            // The routed event is marked handled before the type checks, so it stops here even
            // when no menu opens.
            e.Handled = true;
            if (!((e.OriginalSource as Button)?.DataContext is IGTMenuHasUi itm)) return;
            if (!(itm.Ui is GTUserMenuItem ui)) return;
            // Popup menu
            Menu menu = ui.MenuItem;
            if (!(menu.ContextMenu is ContextMenu m)) return;
            m.PlacementTarget = this;
            m.HasDropShadow = false;
            m.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            // The popup sits 150 units above the window's bottom edge, inside its border; for
            // example, ActualHeight 800 and a bottom border of 1 give an offset of 649.
            m.VerticalOffset = ActualHeight - 150 - BorderThickness.Bottom;
            m.HorizontalOffset = BorderThickness.Left;
            m.IsOpen = true;
            // StaysOpen is set after opening, so the menu stays up until it is closed explicitly.
            m.StaysOpen = true;
        }

        private void SplitViewFrame_OnNavigated(object sender, NavigationEventArgs e)
        {
            try
            {
                HamburgerMenuControl.Content = e.Content;
                // ExtraData is the GTMenuItem passed to Navigate from a menu click. For other
                // navigations, the item is looked up by URI on the view model.
                HamburgerMenuControl.SelectedItem = e.ExtraData ?? ((GTAbstractMainViewModel) DataContext).GetItem(e.Uri);
                HamburgerMenuControl.SelectedOptionsItem = e.ExtraData ?? ((GTAbstractMainViewModel) DataContext).GetOptionsItem(e.Uri);
                GoBackButton.Visibility = GTNavigation.Frame.CanGoBack ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                // A DataContext that is not a GTAbstractMainViewModel fails the cast, and the
                // error is only logged, leaving the rest of this update undone.
                Logger.Error(ex);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is always cancelled. Outside admin mode, a visible window is minimized
            // unless gardenor:inneose509 is "true"; in every other case a shutdown message is sent
            // instead.
            e.Cancel = true;
            // Cancelling first means that even on the shutdown path the window does not close
            // here; closing is left to whatever receives GTShutdownMessage.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin) && WindowState != WindowState.Minimized && GTAbstractGlobals.CmdArgs.GetCmdArg("gardenor:inneose509") != "true") WindowState = WindowState.Minimized;
            else Messenger.Default.Send(new GTShutdownMessage());
        }
    }
}
