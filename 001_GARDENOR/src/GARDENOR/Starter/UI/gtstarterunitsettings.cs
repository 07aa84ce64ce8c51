/*
 * A WPF code-behind for a unit picker: it shows the current unit's name and image, and a context
 * menu of units taken from a GTUnitsViewModel DataContext. The constructor registers messenger
 * handlers for personal-settings, theme, validation and hide messages, and most handlers hand
 * their work to the UI thread through DispatcherHelper. Load(message) checks the current unit
 * selection against the database and the user's group membership, opening the forced multi-unit
 * switch flyout when the selection needs a choice. Its finally block then always calls Load(),
 * which rebuilds the menu and recomputes GTGlobals.HasMultiUnits. AddPresetButton_Click and
 * ShowMultiUnitSwitchDialog read that flag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Starter.UI.Dialogs;
using GARDENOR.ViewModel;
using Shared;
using Shared.Converter;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;
using Application = System.Windows.Application;

namespace GARDENOR.Starter.UI
{
    /// <summary>
    /// Interaction logic for GTStarterUnitSettings.xaml
    /// </summary>
    public partial class GTStarterUnitSettings
    {
        public GTStarterUnitSettings()
        {
            InitializeComponent();

            Messenger.Default.Register<GTPersonalSettingsChanged>(this, PersonalSettingsChanged);
            Messenger.Default.Register<GTThemeChangedMessage>(this, ThemeChangedMessage);
            Messenger.Default.Register<GTLoadSettingsBeforeValidationMessage>(this, Load);
            Messenger.Default.Register<GTHideUnitSelectionMsg>(this, HideView);
            // This first call uses whatever DataContext exists at construction; if it is not yet a
            // GTUnitsViewModel, the control collapses until a later Load.
            Load();
        }

        private void AddPresetButton_Click(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;

            // Does nothing unless the sender is a FrameworkElement that carries a ContextMenu.
            if (element?.ContextMenu is not { } menu)
                return;

            // When HasMultiUnits is set, the button opens the switch flyout instead of the menu;
            // force is false, so the flyout is sent only because the flag is true.
            if (GTGlobals.HasMultiUnits)
            {
                ShowMultiUnitSwitchDialog(false);
                return;
            }

            // Opens the menu below the button, shifted 5 units to the left.
            menu.IsOpen = true;
            menu.PlacementTarget = element;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            menu.HorizontalOffset = -5d;
            menu.VerticalOffset = 0d;
        }

        private void HideView(GTHideUnitSelectionMsg obj)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Visibility = Visibility.Collapsed;
                ModifySettings.Visibility = Visibility.Collapsed;
            });
        }

        private void Load(GTLoadSettingsBeforeValidationMessage obj)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    // Precheck:
                    {
                        // If the user is in no group of any root unit, the selection is cleared
                        // and validation stops; the finally block still rebuilds the menu.
                        var possibleUnits = GTDataBase.GetInstance()
                            .GetAllRootUnits()
                            .Where(x => x.Unit.UserIsInGroup()).ToList();

                        if (possibleUnits.Count == 0)
                        {
                            GTAbstractGlobals.CurrentUnits.ClearUnits();
                            return;
                        }
                    }

                    // Every selected unit must be in one of the user's groups and sit in the tree
                    // under its AncestorId; the first unit that fails opens the forced flyout.
                    foreach (var cUnit in GTAbstractGlobals.CurrentUnits)
                    {
                        if (cUnit.Unit.UserIsInGroup() &&
                            GTDataBase.GetInstance().CheckChildUnitIsInTree(cUnit.AncestorId, cUnit.Unit.IntId))
                            continue;

                        // Flyout
                        ShowMultiUnitSwitchDialog(true);
                        return; // handle in dialog
                    }

                    var units = GTDataBase.GetInstance().GetAllUnits().Where(x => x.UserIsInGroup()).ToList();

                    // An empty selection forces the flyout only when the user can see at least one
                    // unit; otherwise nothing is selected.
                    if (GTAbstractGlobals.CurrentUnits.Count == 0)
                    {
                        if (units.Any())
                        {
                            // reserve case:
                            ShowMultiUnitSwitchDialog(true);
                            return; // handle in dialog
                        }

                        return;
                    }

                    // A remaining selection is dropped when the user belongs to no unit at all.
                    if (GTAbstractGlobals.CurrentUnits.Count > 0 && !units.Any())
                    {
                        GTAbstractGlobals.CurrentUnits.ClearUnits(); // invalidate
                        return;
                    }

                    // The last selected unit counts as the active one; if it has children, the
                    // forced flyout makes the user choose further down.
                    var unit = GTAbstractGlobals.CurrentUnits.Last();

                    // Flyout
                    if (!GTUnitDto.IsLeaf(unit.IntId)) ShowMultiUnitSwitchDialog(true);
                }
                catch
                {
                    // Any exception during validation falls back to the forced dialog.
                    ShowMultiUnitSwitchDialog(true);
                }
                finally
                {
                    // Because this is in finally, the menu is rebuilt after every path, including
                    // the early returns and exceptions above.
                    Load();
                }
            });
        }

        private void Load()
        {
            if (ModifySettings == null)
                return;

            // Without a context menu there is nothing to pick from, so the button is hidden.
            if (ModifySettings.ContextMenu == null)
            {
                ModifySettings.Visibility = Visibility.Collapsed;
                return;
            }

            // Items are cleared and the view model refreshed before one GTUnitMenuItem per unit is
            // added, so entries are never duplicated across loads.
            ModifySettings.ContextMenu.Items.Clear();

            (DataContext as GTUnitsViewModel)?.Fetch();

            // A DataContext that is not a GTUnitsViewModel adds no items here; the null check
            // below then hides the control.
            foreach (var item in (DataContext as GTUnitsViewModel)?
                         .Select(unit => new GTUnitMenuItem(unit)) ?? Enumerable.Empty<GTUnitMenuItem>())
            {
                ModifySettings.ContextMenu.Items.Add(item);
            }

            // set unit (info) text
            var units = DataContext as GTUnitsViewModel;
            if (units == null || units.Count == 0)
            {
                // The flag is reset before returning so that later button clicks do not open the
                // flyout.
                GTGlobals.HasMultiUnits = false;
                Visibility = Visibility.Collapsed;
                ModifySettings.Visibility = Visibility.Collapsed;
                return;
            }

            Visibility = Visibility.Visible;

            // With a single menu entry, the button shows only if the current unit has child units
            // the user belongs to; for example, one root with two member children keeps it
            // visible.
            if (ModifySettings.ContextMenu.Items.Count == 1)
            {
                var childUnits = GTDataBase.GetInstance().GetChildUnits(units.CurrentUnit.IntId)
                    .Where(x => x.Unit.UserIsInGroup()).ToList();

                ModifySettings.Visibility = childUnits.Any() ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                ModifySettings.Visibility = Visibility.Visible;
            }

            // visuals:
            TxtUnitName.Text = units.CurrentUnit?.Unit?.TxtUnitName ?? units.FirstOrDefault()?.Unit?.TxtUnitName ?? string.Empty;
            try
            {
                // The image comes from the first entry of CurrentUnits, while the name comes from
                // CurrentUnit; an empty CurrentUnits makes First() throw, and the catch shows the
                // backup icon instead.
                UnitImage.Source = (BitmapImage)new GTUriToCachedImageConverter().Convert(GTAbstractGlobals.CurrentUnits?.First()?.Unit?.UnitImage, typeof(BitmapImage), null!,
                    null!);
                UnitImage.Visibility = Visibility.Visible;
                UnitBackupIcon.Visibility = Visibility.Collapsed;
            }
            catch
            {
                UnitImage.Visibility = Visibility.Collapsed;
                UnitBackupIcon.Visibility = Visibility.Visible;
            }

            {
                // HasMultiUnits is true when an unlocked unit the user belongs to is also a child
                // unit; unit ids {1, 2} and child ids {2, 5} meet at 2, giving true.
                var possibleUnits = GTDataBase.GetInstance()
                    .GetAllUnits().Where(u => u.BlnLocked != GTYesNo.Yes && u.UserIsInGroup()).Select(x => x.IntId)
                    .ToList();
                var possibleChildUnits = GTDataBase.GetInstance().GetAllChildUnits().ToList();

                GTGlobals.HasMultiUnits = possibleUnits.Intersect(possibleChildUnits).Any();
            }
        }

        private void PersonalSettingsChanged(GTPersonalSettingsChanged obj)
        {
            try
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Only level-0 changes affect this control.
                    if (obj.Level != 0)
                        return;

                    // An empty display name hides the button but leaves the current name and image
                    // as they were.
                    if (obj.DisplayName.IsEmpty())
                    {
                        ModifySettings.Visibility = Visibility.Collapsed;
                        return;
                    }

                    ModifySettings.Visibility = Visibility.Visible;

                    TxtUnitName.Text = obj.DisplayName;

                    // The same fallback as in Load(): a failed conversion swaps the image for the
                    // backup icon.
                    try
                    {
                        UnitImage.Source = (BitmapImage)new GTUriToCachedImageConverter().Convert(obj.Image, typeof(BitmapImage), null, null);
                        UnitImage.Visibility = Visibility.Visible;
                        UnitBackupIcon.Visibility = Visibility.Collapsed;
                    }
                    catch
                    {
                        UnitImage.Visibility = Visibility.Collapsed;
                        UnitBackupIcon.Visibility = Visibility.Visible;
                    }
                });
            }
            catch
            {
                // ignore
            }
        }

        private static void ShowMultiUnitSwitchDialog(bool force)
        {
            // When force is true the dialog is shown even for a single-unit user; the flyout
            // itself is always sent with show set.
            if (GTGlobals.HasMultiUnits || force)
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, show: true,
                    new GTMultiUnitSwitchDialog(force)));
        }

        private void ThemeChangedMessage(GTThemeChangedMessage obj)
        {
            // The brush is looked up again on each theme change, so the name text and the backup
            // icon pick up the new theme's value for this key.
            TxtUnitName.Foreground = FindResource("MahApps.Brushes.UnitForeGround") as Brush;
            UnitBackupIcon.Foreground = FindResource("MahApps.Brushes.UnitForeGround") as Brush;
        }
    }
}
