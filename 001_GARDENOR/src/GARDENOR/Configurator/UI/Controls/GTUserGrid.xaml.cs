/*
 * Code-behind for a control that lists the members of the single group passed to its constructor.
 * The group's entries are loaded through the shared GTUserGroupEntryViewModel at construction and
 * again on every database-loaded message. It adds members through a flyout, removes them by the id
 * in a button's Tag, and filters with the same three-character text filter as the all-users grid.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.DB.Enums;
using Shared.Messages;
using static Shared.Messages.GTShowFlyout;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für GTUserGrid.xaml
    /// </summary>
    public partial class GTUserGrid
    {
        /// <summary>
        /// Set once in the constructor; both the add flyout and every reload use it.
        /// </summary>
        private readonly GTSimpleGroupDto _group;
        public GTUserGrid(GTSimpleGroupDto group)
        {
            InitializeComponent();
            Messenger.Default.Register<GTDatabaseLoaded>(this, LoadUserGroup);
            Messenger.Default.Send(new GTHelpBrowseMessage("config_usergroups.html"));

            // Must be assigned before LoadUserGroup, because the reload may run at once on the UI
            // thread and reads _group.Id.
            _group = group;
            LoadUserGroup();
        }

        private void AddUser(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTFlyoutPosition.Top, true,
                new GTAddUserControl(_group)));
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            // Tag holds the member id and "0" is skipped. Removal goes straight to the view model
            // without a confirmation dialog.
            if (sender is Button btn && btn.Tag != null && btn.Tag.ToString() != "0")
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().OnRemoveUserFromGroup(long.Parse(btn.Tag.ToString()), 0, GTAccessGroupType.Usergroup);
        }

        private static bool FieldContains(string fieldText, string filter) =>
                fieldText?.ToUpper().Contains(filter.ToUpper()) ?? false;

        private void FilterUser(object sender, TextChangedEventArgs e)
        {
            if (UserList == null) return;
            var cv = CollectionViewSource.GetDefaultView(UserList.ItemsSource);
            // A null default view, as when no ItemsSource is set, leaves filtering untouched.
            if (cv == null) return;
            if (FilterBox.Text.Length < 3)
                cv.Filter = null;
            else
            {
                var filter = FilterBox.Text;
                if (filter == "") cv.Filter = null;
                else cv.Filter = o =>
                {
                    if (!(o is GTSimpleGroupEntryDto user)) return false;
                    return FieldContains(user.Name, filter) ||
                           FieldContains(user.Email, filter) ||
                           FieldContains(user.Alias, filter) ||
                           FieldContains(user.AliasLong, filter) ||
                           FieldContains(user.AliasShort, filter);
                };
            }
        }

        /// <summary>
        /// Only entries of this control's group are fetched, on the UI thread through the
        /// dispatcher helper.
        /// </summary>
        private void LoadUserGroup(GTDatabaseLoaded obj = null) =>
            DispatcherHelper.CheckBeginInvokeOnUI(() => SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchUserGroupsEntries(_group.Id));
    }
}
