/*
 * Lets the user pick sync servers for an access group, given by id and type, and add them to it.
 * Checking entries in the list enables or disables the Save and Apply buttons. Apply writes the
 * checked entries to the database, refreshes the aggregation view model taken from the IoC
 * container and reloads the list. Save does the same and then closes. Every step that touches the
 * list or the buttons goes through the UI dispatcher.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.ViewModel;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for GTAddSyncServerControl.xaml
    /// </summary>
    public partial class GTAddSyncServerControl
    {
        internal GTSyncServerAddViewModel GroupMember { get; }
        private readonly long _groupId;
        private readonly GTAccessGroupType _groupType;

        public GTAddSyncServerControl(long groupId, GTAccessGroupType groupType)
        {
            InitializeComponent();
            _groupId = groupId;
            _groupType = groupType;
            GroupMember = new GTSyncServerAddViewModel();
            GroupMemberControl.ItemsSource = GroupMember;
            LoadSyncServer();
        }

        private void AddSyncServer()
        {
            // All the work, including the database writes, runs inside the dispatcher call, so it
            // happens on the UI thread; FetchData then updates the aggregation view so the new
            // members show there.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var changed = GroupMember.Where(x => x.IsSelected).ToList();
                foreach (var group in changed)
                {
                    GTDataBase.GetInstance().AddSyncServerToGroup(group, _groupId, _groupType);
                }
                SimpleIoc.Default.GetInstance<GTSyncServerAggregationViewModel>().FetchData(_groupId, _groupType);
                LoadSyncServer();
                ChangeSelectionState(null, null);
            });
        }

        private void Apply(object sender, RoutedEventArgs e)
        {
            AddSyncServer();
        }

        private void ChangeSelectionState(object sender, RoutedEventArgs e)
        {
            SaveButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
            ApplyButton.IsEnabled = GroupMember.Any(x => x.IsSelected);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Send(new GTShowFlyout());
                SimpleIoc.Default.GetInstance<GTSyncServerAggregationViewModel>().FetchData(_groupId, _groupType);
            });
        }

        private void LoadSyncServer()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => GroupMember.LoadSyncServerNotInGroup(_groupId, _groupType));
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            AddSyncServer();
            // When this runs on the UI thread, both dispatcher actions run immediately, so the
            // servers are added before the close message and the second fetch.
            Close(sender, e);
        }
    }
}
