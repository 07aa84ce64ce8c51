/*
 * A WPF control that shows the current unit's name and image and offers a button whose context
 * menu lists the units of a GTChildUnitsViewModel. The constructor fills that menu, sets the
 * control's visibility from the menu's item count and the first unit's children, and shows the
 * current unit. Messenger messages then keep it up to date: personal-settings changes swap the
 * name and image, theme changes re-read a brush, and a hide message collapses it. Dispose must be
 * called so the messenger registrations made here are removed.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GARDENOR.ViewModel;

using Shared.Converter;

using Shared.DB.DTO;
using Shared.Extensions;
using Shared.Messages;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GARDENOR.Starter.UI {

    /// <summary>
    /// Interaction logic for GTStarterChildUnitSettings.xaml
    /// </summary>
    public partial class GTStarterChildUnitSettings : IDisposable {

        public GTStarterChildUnitSettings(GTChildUnitsViewModel childViewModel) {
            InitializeComponent();
            DataContext = childViewModel;
            _level = childViewModel.Level;

            // The registrations come before the early returns, so the handlers are live even when
            // the button or its menu is absent.
            Messenger.Default.Register<GTPersonalSettingsChanged>(this, PersonalSettingsChanged);
            Messenger.Default.Register<GTThemeChangedMessage>(this, ThemeChangedMessage);
            Messenger.Default.Register<GTHideUnitSelectionMsg>(this, HideView);

            if (ModifySettings == null) return;

            // Without a context menu there is nothing to choose from, so the button is hidden and
            // the name and image are left unset.
            if (ModifySettings.ContextMenu == null) {
                ModifySettings.Visibility = Visibility.Collapsed;
                return;
            }

            ModifySettings.ContextMenu.Items.Clear();
            foreach (var item in (DataContext as GTChildUnitsViewModel)?.Select(unit => new GTUnitMenuItem(unit))) {
                ModifySettings.ContextMenu.Items.Add(item);
            }
            // This must follow the menu fill, because visibility depends on how many items were
            // added.
            CheckVisibility();

            TxtUnitName.Text = childViewModel.CurrentUnit?.Unit?.TxtUnitName ?? string.Empty;
            // If the image cannot be converted, the backup icon is shown in its place.
            try {
                UnitImage.Source = new GTUriToCachedImageConverter().Convert(childViewModel.CurrentUnit?.Unit?.UnitImage,
                    typeof(BitmapImage),
                    null,
                    null) as BitmapImage;
                UnitImage.Visibility = Visibility.Visible;
                UnitBackupIcon.Visibility = Visibility.Collapsed;
            }
            catch {
                UnitImage.Visibility = Visibility.Collapsed;
                UnitBackupIcon.Visibility = Visibility.Visible;
            }
        }

        #region Methods

        #region Public

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Public

        #region Private

        private void AddPresetButton_Click(object sender, RoutedEventArgs e) {
            if (sender is not FrameworkElement element) return;
            if (element.ContextMenu == null) return;
            // With multiple units a switch dialog is sent as a top flyout instead of opening the
            // local menu.
            if (GTGlobals.HasMultiUnits) {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new Dialogs.GTMultiUnitSwitchDialog(false)));
            }
            else {
                element.ContextMenu.IsOpen = true;
                element.ContextMenu.PlacementTarget = element;
                element.ContextMenu.Placement = PlacementMode.Bottom;
                element.ContextMenu.HorizontalOffset = -5;
                element.ContextMenu.VerticalOffset = 0;
            }
        }

        private Visibility CheckChildrenCount() {
            // Only called when there is exactly one item. The result is Visible only when that
            // item's data is a GTTreeViewUnitItemDto whose unit returns a non-null, empty child
            // list; a missing unit or null children count as having children and give Collapsed.
            var visibility = (ModifySettings.ContextMenu?.Items[0] as GTUnitMenuItem)?.DataContext is not GTTreeViewUnitItemDto first || (first.Unit?.GetChildren(first.IntId)?.Any() ?? true)  ? Visibility.Collapsed : Visibility.Visible;
            return visibility;
        }

        private void CheckVisibility() {
            // For example, 0 items gives Collapsed, 1 defers to CheckChildrenCount, and 3 gives
            // Visible; a missing menu yields a null count, which falls to the discard arm and
            // gives Visible.
            Visibility = ModifySettings.ContextMenu?.Items.Count switch {
                0 => Visibility.Collapsed,
                1 => CheckChildrenCount(),
                _ => Visibility.Visible,
            };
        }

        private void HideView(GTHideUnitSelectionMsg obj) {
            // Messages may arrive off the UI thread, so the changes are marshalled to the
            // dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                this.Visibility = Visibility.Collapsed;
                ModifySettings.Visibility = Visibility.Collapsed;
            });
        }

        private void PersonalSettingsChanged(GTPersonalSettingsChanged obj) {
            try {
                DispatcherHelper.CheckBeginInvokeOnUI(() => {
                    if(obj == null) { ModifySettings.Visibility = Visibility.Collapsed; return; }
                    // A change from a level below this control's own only re-checks visibility; a
                    // change at this level or deeper updates the name and image, or hides the
                    // button when the name is empty.
                    if (obj.Level < _level) {
                        CheckVisibility();
                    }
                    else if (obj.DisplayName.IsEmpty()) {
                        ModifySettings.Visibility = Visibility.Collapsed;
                    }
                    else {
                        ModifySettings.Visibility = Visibility.Visible;
                        TxtUnitName.Text = obj.DisplayName;
                        try {
                            UnitImage.Source = new GTUriToCachedImageConverter().Convert(obj.Image,
                                typeof(BitmapImage),
                                null,
                                null) as BitmapImage;
                            UnitImage.Visibility = Visibility.Visible;
                            UnitBackupIcon.Visibility = Visibility.Collapsed;
                        }
                        catch {
                            UnitImage.Visibility = Visibility.Collapsed;
                            UnitBackupIcon.Visibility = Visibility.Visible;
                        }
                    }
                });
            }
            catch { }
        }

        private void ThemeChangedMessage(GTThemeChangedMessage obj) {
            TxtUnitName.Foreground = this.FindResource("MahApps.Brushes.UnitForeGround") as Brush;
            UnitBackupIcon.Foreground = this.FindResource("MahApps.Brushes.UnitForeGround") as Brush;
        }

        #endregion Private

        #region Unmanaged

        protected virtual void Dispose(bool disposing) {
            // The finalizer passes false, so unregistering only happens on an explicit Dispose.
            if (!disposing) return;
            Messenger.Default.Unregister(this);
            DataContext = null;
        }

        #endregion Unmanaged

        ~GTStarterChildUnitSettings() { Dispose(false); }
        #endregion Methods

        /// <summary>
        /// Taken from the view model at construction and compared with each
        /// GTPersonalSettingsChanged level.
        /// </summary>
        private readonly int _level;

    }

}
