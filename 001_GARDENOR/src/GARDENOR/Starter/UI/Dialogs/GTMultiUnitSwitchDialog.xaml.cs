/*
 * Dialog for choosing a unit down a hierarchy through a stack of combo boxes, one per level. The
 * constructor adds the top box for ancestor -1, then AddChildUnits appends one box per level below
 * the current unit until a level has no eligible children. _choices holds one entry per level in
 * the same order as the boxes. A box calls UnitHasChanged when its selection changes, and the
 * boxes and choices below that level are then rebuilt. A help page in an embedded browser is
 * hidden while progress dialogs are open, and Apply passes the choices to GTUnitsViewModel and
 * then asks for projects to be reloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using GARDENOR.Shared.Messages;
using GARDENOR.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR;
using NLog;
using Shared.Const;
using Shared.DB.DTO;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;
using Shared;
using Shared.Enums.SUT;
using Shared.Extensions;
using GARDENOR.Shared.Config;

namespace GARDENOR.Starter.UI.Dialogs
{
    public partial class GTMultiUnitSwitchDialog
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Number of progress dialogs open; the browser is shown again only when it drops back to
        /// zero.
        /// </summary>
        private int _count;

        /// <summary>
        /// False during construction and during a rebuild, so message handlers and UnitHasChanged
        /// ignore what happens in that time.
        /// </summary>
        private bool _isInit;

        private readonly List<GTTreeViewUnitItemDto> _choices = new List<GTTreeViewUnitItemDto>();

        public GTMultiUnitSwitchDialog(bool force)
        {
            InitializeComponent();
            // Without a GTUnitsViewModel the dialog asks to close and registers no handlers.
            if (!(DataContext is GTUnitsViewModel model))
            {
                Close(null, null);
                return;
            }

            model.Fetch();
            Messenger.Default.Register<GTOpenProgressDialogMessage>(this, HideBrowser);
            Messenger.Default.Register<GTCloseProgressDialogMessage>(this, ShowBrowser);
            Messenger.Default.Register<GTAskUserMessage>(this, SetWebBrowser);

            // Entry 0 is the model's current unit, not the top box's selection, until the user
            // changes the top box.
            _choices.Add(model.CurrentUnit);
            var c = new GTUnitComboboxView(new GTComboboxUnitsViewModel(-1, 0, UnitHasChanged), 0);
            Units.Children.Add(c);

            AddChildUnits(model.CurrentUnit.IntId, 1);

            // With force, the user cannot cancel and may apply at once; otherwise Apply becomes
            // enabled only after a selection changes.
            CancelButton.IsEnabled = !force;
            ApplyButton.IsEnabled = force;

            // Shows the top box even when GTUnitComboboxView collapsed it for having a single item
            // with children.
            Units.Children[0].Visibility = Visibility.Visible;
            Navigate();
            Messenger.Default.Send(new GTAddAppStatus(global::Shared.AppStatus.GTAppStates.ChangeUnit));
            _isInit = true;
        }

        private void AddChildUnits(long parentId, int level)
        {
            // Only visible boxes advance width, so the indents for visible, collapsed, visible
            // boxes are 15, 30, 30.
            var width = 1;
            while (true)
            {
                try
                {
                    var vm = new GTComboboxUnitsViewModel(parentId, level, UnitHasChanged);
                    var child = new GTUnitComboboxView(vm, 15 * width);
                    if (child.Visibility == Visibility.Visible)
                        width++;
                    Units.Children.Add(child);
                    _choices.Add(vm.CurrentItem);

                    var levelChildren = new List<GTUnitDto>();
                    // Uses the same group and lock filter as the view model; any exception leaves
                    // the list empty, which ends the descent.
                    try { levelChildren = vm.CurrentItem?.Unit?.GetChildren(vm.CurrentItem.AncestorId).Where(x => x.Unit.UserIsInGroup() && x.Unit.BlnLocked != GTYesNo.Yes).Select(x => x.Unit).ToList() ?? new List<GTUnitDto>(0); } catch { /*NOP*/ }
                    // An empty level has already been added as a box and has recorded a null
                    // choice.
                    if (!levelChildren.Any() || vm.CurrentItem == null)
                        break;

                    parentId = vm.CurrentItem.IntId;
                    level++;
                }
                catch
                {
                    // Any exception while building a level stops the descent and keeps the levels
                    // built so far.
                    break;
                }
            }
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            // Close only sends a status message, so the choices are still applied after it.
            Close(sender, e);
            (DataContext as GTUnitsViewModel)?.Apply(_choices);
            try
            {
                // Reads the level-0 entry of GTGlobals.CurrentUnits; if none exists, First throws,
                // and the exception is only logged.
                Messenger.Default.Send(new GTPersonalSettingsChanged(GTGlobals.CurrentUnits.First(x => x.Unit.Level == 0)));
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTOpenProgressDialogMessage(GTShowMessageConst.Project, GTLangUtil.GetTranslation("Dialog_Refresh_Projects"), GTLangUtil.GetTranslation("Dialog_Refresh_Projects_Validate"), SendDatabaseSelected)));
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // The dialog does not close itself: removing the ChangeUnit status triggers a callback
            // that sends the top flyout message.
            Messenger.Default.Send(new GTRemoveAppStatus(global::Shared.AppStatus.GTAppStates.ChangeUnit, ret => SendClose()));
        }

        private void HideBrowser(GTOpenProgressDialogMessage obj)

        {
            if (!_isInit)
                return;
            _count++;
            DispatcherHelper.CheckBeginInvokeOnUI(() => HelpBrowser.Visibility = Visibility.Hidden);
        }

        private void Navigate()
        {
            try
            {
                var custom = SearchCustomHelpFiles();
                // A custom help file in the units folder takes precedence over the bundled page;
                // navigation errors are ignored.
                var file = File.Exists(custom) ? custom : GTAppUtil.GetHelpFile($"app_selectunits.html");
                if (File.Exists(file))
                    HelpBrowser.Navigate(new Uri(file));
            }
            catch
            {
                /*NOP*/
            }
        }

        /// <summary>
        /// Searches in this order: current-language html, English html, current-language txt,
        /// English txt. The last path is returned even if it does not exist, and Navigate's check
        /// then rejects it. A null language falls back to "en".
        /// </summary>
        private static string SearchCustomHelpFiles()
        {
            var folder = Path.Combine(GTAppUtil.GetUnitsFolder(), "_Information");
            var file = Path.Combine(folder, $"unit_custom_information_{GTLangUtil.CurrentLang ?? "en"}.html");
            if (File.Exists(file)) return file;

            file = Path.Combine(folder, "unit_custom_information_en.html");
            if (File.Exists(file)) return file;

            file = Path.Combine(folder, $"unit_custom_information_{GTLangUtil.CurrentLang ?? "en"}.txt");
            if (File.Exists(file)) return file;

            file = Path.Combine(folder, "unit_custom_information_en.txt");
            return file;
        }

        private void SendClose()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top)));
        }

        private static void SendDatabaseSelected()
        {
            try
            {
                // Waits 300 ms, then requests a project load; if that throws, it retries once and
                // ignores a second failure.
                Thread.Sleep(300);
                Messenger.Default.Send(new GTLoadProjectsMessage());
            }
            catch
            {
                try
                {
                    Thread.Sleep(300);
                    Messenger.Default.Send(new GTLoadProjectsMessage());
                }
                catch
                {
                    /*NP*/
                }
            }
        }

        private void SetWebBrowser(GTAskUserMessage obj)
        {
            if (!_isInit)
                return;
            // Lends the browser control to the message and hides it without touching _count.
            obj.WebBrowser = HelpBrowser;
            HelpBrowser.Visibility = Visibility.Hidden;
        }

        private void ShowBrowser(GTCloseProgressDialogMessage obj)
        {
            if (!_isInit)
                return;
            _count--;
            // _count can go below zero when more close messages than open ones arrive, and each
            // such close then shows the browser.
            if (_count > 0)
                return;
            DispatcherHelper.CheckBeginInvokeOnUI(() => HelpBrowser.Visibility = Visibility.Visible);
        }

        private void UnitHasChanged(int level, GTTreeViewUnitItemDto item)
        {
            if (!_isInit)
                return;

            // A level equal to the number of choices is accepted; only higher levels are ignored.
            if (item == null || _choices.Count < level)
                return;
            var next = level + 1;
            // Suppresses reentry while new boxes are created.
            _isInit = false;
            // Example: level 1 changes with four choices and four boxes. Choice 0 and boxes 0 and
            // 1 are kept, the item becomes choice 1, and AddChildUnits rebuilds from level 2.
            _choices.RemoveRange(level, _choices.Count - level);
            Units.Children.RemoveRange(next, Units.Children.Count - next);
            _choices.Add(item);
            AddChildUnits(item.IntId, next);
            ApplyButton.IsEnabled = true;
            _isInit = true;
        }
    }
}
