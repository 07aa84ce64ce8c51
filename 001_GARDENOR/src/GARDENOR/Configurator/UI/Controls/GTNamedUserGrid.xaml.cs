/*
 * Shows the named users of one role group in a grid. The group id is kept in _groupId, and the
 * user list is loaded from the container's GTUserGroupEntryViewModel at construction, on every
 * Fetch call and on every GTDatabaseLoaded message. Adding opens a flyout for the current group,
 * deleting removes a user from it as a Role membership, and the text box filters the grid's
 * default view.
 */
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

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTNamedUserGrid.xaml
    /// </summary>
    public partial class GTNamedUserGrid
    {
        private long _groupId;

        public GTNamedUserGrid(long groupId, bool editable)
        {
            InitializeComponent();
            // Registered with this control as recipient, so database reloads refresh this grid;
            // LoadUserGroup's optional parameter lets it serve as the message handler.
            Messenger.Default.Register<GTDatabaseLoaded>(this, LoadUserGroup);

            UserList.IsEnabled = editable;
            AddButton.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            // Must be set before LoadUserGroup, which reads the field.
            _groupId = groupId;
            LoadUserGroup();
        }

        public void Fetch(long groupId)
        {
            // Stores the id first because LoadUserGroup reads _groupId rather than taking the id
            // as an argument.
            _groupId = groupId;
            LoadUserGroup();
        }

        private void AddUser(object sender, RoutedEventArgs e)
        {
            // The flyout receives the group id current at click time.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true,
                new GTAddNamedUserControl(_groupId)));
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The Tag holds the user id as text, and "0" means no stored user; the removal targets
            // the current _groupId with type Role.
            if (btn?.Tag != null && btn.Tag.ToString() != "0")
                SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().OnRemoveUserFromGroup(long.Parse(btn.Tag.ToString()), _groupId, GTAccessGroupType.Role);
        }

        private static bool FieldContains(string fieldText, string filter)
        {
            return fieldText?.ToUpper().Contains(filter.ToUpper()) ?? false;
        }

        private void FilterUser(object sender, TextChangedEventArgs e)
        {
            var items = UserList?.ItemsSource;
            if (items == null) return;
            var cv = CollectionViewSource.GetDefaultView(items);
            // Below three characters the filter is cleared and every row shows; from three
            // characters on, rows must match at least one of the five fields, ignoring case.
            if (FilterBox.Text.Length < 3)
            {
                cv.Filter = null;
            }
            else
            {
                var filter = FilterBox.Text;
                if (filter == "")
                    cv.Filter = null;
                else
                    cv.Filter = o =>
                    {
                        var m = o as GTSimpleGroupEntryDto;
                        if (m == null) return false;
                        return FieldContains(m.Name, filter)
                               || FieldContains(m.Email, filter)
                               || FieldContains(m.Alias, filter)
                               || FieldContains(m.AliasLong, filter)
                               || FieldContains(m.AliasShort, filter);
                    };
            }
        }

        private void LoadUserGroup(GTDatabaseLoaded obj = null)
        {
            // The lambda runs inline when already on the UI thread and is queued otherwise; it
            // reads _groupId when it runs, so a Fetch made before a queued load runs decides which
            // group is fetched.
            DispatcherHelper.CheckBeginInvokeOnUI(() => SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().FetchNamedUserGroupsEntries(_groupId));
        }
    }
}
