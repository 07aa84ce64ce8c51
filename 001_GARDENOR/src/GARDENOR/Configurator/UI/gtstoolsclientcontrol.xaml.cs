/*
 * Edit control for one client record, identified by id and access group type. Its view model loads
 * the record on creation and again on every GTDatabaseLoaded message. The license handling area
 * appears only when the global status set contains AutoCheckin. Turning a toggle switch on asks
 * the user for confirmation.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Shared.DB.Enums;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using System.Windows;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.ViewModel;

namespace GARDENOR.Configurator.UI
{
    /// <summary>
    /// Interaction logic for gtstoolsclientcontrol.xaml
    /// </summary>
    public partial class GTStoolsClientControl : GTUserControl
    {
        private readonly long _id;
        private readonly GTAccessGroupType _type;

        public GTStoolsClientControl(long id, GTAccessGroupType type)
        {
            InitializeComponent();
            _id = id;
            _type = type;
            Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);
            FetchData();
            Messenger.Default.Send(new GTHelpBrowseMessage("config_gardenor.html"));

            // LicHandling is only ever made visible here; otherwise its XAML visibility applies.
            if (GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AutoCheckin))
                LicHandling.Visibility = Visibility.Visible;
        }
        
        private void FetchData(GTDatabaseLoaded obj = null)
        {
            (DataContext as GTStoolsClientViewModel)?.FetchData(_id, _type);
        }

        /// <summary>
        /// Turning a switch on opens a confirmation dialog, and any answer other than Affirmative
        /// switches it back off. That reset leaves IsOn false, so no second dialog is sent.
        /// </summary>
        private void WarnUser(object sender, EventArgs e)
        {
            ToggleSwitch box = sender as ToggleSwitch;
            if (box == null) return;

            if (box.IsOn)
                Messenger.Default.Send(new GTAskUserMessage("Global_Warning_Title", "Client_Settings_Admin_Warning_Delete_Client", new object[] { }, GTAppUtil.GetAppSystem(), MessageDialogStyle.AffirmativeAndNegative, ret =>
                {
                    if (ret != MessageDialogResult.Affirmative)
                        box.IsOn = false;
                }));
        }
    }
}
