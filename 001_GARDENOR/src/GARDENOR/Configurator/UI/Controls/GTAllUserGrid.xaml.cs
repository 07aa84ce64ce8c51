/*
 * Code-behind for a WPF control that shows every user either as cards or as grid rows, and stores
 * the chosen view in the global config under "userView". The constructor registers for
 * database-loaded and XML-imported messages. Both messages reload all users through the shared
 * GTUserGroupEntryViewModel on the UI dispatcher. The constructor then restores the saved view and
 * fetches group data. Add, edit, delete and rights/project lookups are sent as messenger messages
 * that open flyouts or confirmation dialogs, while grid edits go through Save, which _isInit
 * blocks until FetchData has run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel.Group;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using NLog;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.Messages;
using Shared;
using static Shared.Messages.GTShowFlyout;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaktionslogik für GTAllUserGrid.xaml
    /// </summary>
    public partial class GTAllUserGrid
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string UserViewKey = "userView";
        private const string UserViewValueCard = "card";
        private const string UserViewValueList = "list";
        /// <summary>
        /// Save returns early while this is false. It stays false until FetchData has run, and
        /// FetchData clears it again while its fetch runs, so edit events raised before or during
        /// the fetch are not saved.
        /// </summary>
        private bool _isInit;

        public GTAllUserGrid()
        {
            this.InitializeComponent();
            Messenger.Default.Register<GTDatabaseLoaded>(this, LoadUserGroup);
            Messenger.Default.Register<GTXmlImportedMsg>(this, LoadUserGroup);
            LoadUserGroup();
            Messenger.Default.Send(new GTHelpBrowseMessage("res_user.html"));

            //Anhand des zuletzt ausgewählten Modus schalten.
            var userView = GTAbstractGlobals.Config.Get(UserViewKey, UserViewValueCard);
            // The view is restored before data is fetched; a missing key falls back to card view.
            // SelectCards/SelectList write the value back to the config.
            ChangeVisibility(userView);
            FetchData();
        }

        private void AddUser(object sender, RoutedEventArgs e)
        {
            // The card source's entry with Id 0 serves as the starting point for a new user; if
            // the source is not a GTUserGroupEntryViewModel or has no Id-0 entry, no flyout opens.
            var all = (UserCards?.ItemsSource as GTUserGroupEntryViewModel)?.FirstOrDefault(x => x.Id == 0);
            if (all == null) return;
            Messenger.Default.Send(new GTShowFlyout(GTFlyoutPosition.Top, true, new GTEditUserFlyOut(all)));
        }

        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            var item = (DataGrid)sender;
            // The row is committed and editing mode is left, so the pending edit is kept rather
            // than discarded.
            item.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void ChangeVisibility(string userView)
        {
            // Any value other than "card" (ignoring case), including null, selects the list view.
            if (string.Equals(userView, UserViewValueCard, System.StringComparison.OrdinalIgnoreCase))
                SelectCards(null, null);
            else
                SelectList(null, null);
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button btn)) return;
            // The button's Tag holds the user id; "0" is the placeholder entry and is never
            // offered for deletion.
            if (btn.Tag == null || btn.Tag.ToString() == "0") return;

            var userGroupViewmodel = SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>();
            // First throws if no loaded entry has the tag's id.
            var all = userGroupViewmodel.First(x => x.Id.ToString() == btn.Tag.ToString());
            Messenger.Default.Send(new GTAskUserMessage("Dialog_Delete_User", "Dialog_Delete_User_Permanent", null, all.DisplayName,
                MessageDialogStyle.AffirmativeAndNegative, ret =>
                {
                    if (ret != MessageDialogResult.Affirmative)
                        return;
                    // Deletion happens only in the dialog callback after an affirmative answer;
                    // the id is parsed from the tag again at that point.
                    userGroupViewmodel.OnDelete(int.Parse(btn.Tag.ToString()));
                }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void EditOrCreate(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is ContentControl cc)) return;
            // If the DataContext is not a GTSimpleGroupEntryDto, user is null and the flyout
            // receives null.
            var user = cc.DataContext as GTSimpleGroupEntryDto;
            Messenger.Default.Send(new GTShowFlyout(GTFlyoutPosition.Top, true, new GTEditUserFlyOut(user)));
        }

        private void FetchData()
        {
            _isInit = false;
            var viewModel = SimpleIoc.Default.GetInstance<GTAllUserGroupsViewModel>();
            viewModel?.FetchData();
            _isInit = true;
        }

        /// <summary>
        /// Case-insensitive substring test done by upper-casing both sides; a null field counts as
        /// no match. For example, filter "ann" matches the name "Hannah".
        /// </summary>
        private static bool FieldContains(string fieldText, string filter) =>
                fieldText?.ToUpper().Contains(filter.ToUpper()) ?? false;

        private void FilterUser(object sender, TextChangedEventArgs e)
        {
            if (UserList == null) return;
            var cv = CollectionViewSource.GetDefaultView(UserList.ItemsSource);
            // Filtering starts at three characters; shorter text removes the filter so every row
            // shows.
            if (FilterBox.Text.Length < 3)
                cv.Filter = null;
            else
            {
                var filter = FilterBox.Text;
                if (filter == "") cv.Filter = null;
                else cv.Filter = o =>
                {
                    if (!(o is GTSimpleGroupEntryDto user)) return false;
                    // A row passes if any one of name, email, alias, long alias or short alias
                    // contains the text.
                    return FieldContains(user.Name, filter) ||
                           FieldContains(user.Email, filter) ||
                           FieldContains(user.Alias, filter) ||
                           FieldContains(user.AliasLong, filter) ||
                           FieldContains(user.AliasShort, filter);
                };
            }
        }

        private static void LoadUserGroup(GTXmlImportedMsg obj) => LoadUserGroup();

        /// <summary>
        /// The constructor and both message handlers reload all users through CheckBeginInvokeOnUI,
        /// which runs the reload directly when already on the UI thread and otherwise queues it
        /// there.
        /// </summary>
        private static void LoadUserGroup(object obj = null) =>
            DispatcherHelper.CheckBeginInvokeOnUI(() => SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().LoadAllUsers(true));

        /// <summary>
        /// Any selection in the ListBox is cleared as soon as it is made, so cards never stay
        /// highlighted.
        /// </summary>
        private void ResetSelection(object sender, SelectionChangedEventArgs e) => (sender as ListBox)?.UnselectAll();

        private void Save(object sender, RoutedEventArgs e)
        {
            if (!_isInit)
                return;

            if (!(sender is Control element) || !(element.DataContext is GTSimpleGroupEntryDto ctx)) return;
            // Rows without a name are not saved.
            if (ctx.Name.IsEmpty()) return;

            long groupId = -1;
            try
            {
                // The group id is found by a case-insensitive match of the row's group name
                // against all user groups. If no group matches, First throws and the catch leaves
                // -1.
                groupId = GTDataBase.GetInstance().GetAllUserGroup().First(x => string.Equals(x.TxtUserGroupName, ctx.GroupName, System.StringComparison.OrdinalIgnoreCase)).IntUserGroupId;
            }
            catch
            {
                // nothing to do.
            }

            // For example, GroupName "admins" matching group "Admins" with id 4 sets GroupId to 4,
            // while an unknown name sets -1.
            if (ctx.GroupId != groupId)
                ctx.GroupId = groupId;

            // The save is handed over by id only after GroupId on the DTO is up to date.
            SimpleIoc.Default.GetInstance<GTUserGroupEntryViewModel>().OnSave(ctx.Id);
        }

        private void SelectCards(object sender, RoutedEventArgs e)
        {
            CardButton.IsChecked = true;
            ListView.Visibility = Visibility.Collapsed;
            CardView.Visibility = Visibility.Visible;
            // The chosen mode is persisted so the next construction restores it.
            GTAbstractGlobals.Config.Set(UserViewKey, UserViewValueCard);
        }

        private void SelectList(object sender, RoutedEventArgs e)
        {
            ListButton.IsChecked = true;
            ListView.Visibility = Visibility.Visible;
            CardView.Visibility = Visibility.Collapsed;
            GTAbstractGlobals.Config.Set(UserViewKey, UserViewValueList);
        }

        private void ShowUserProjects(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Control element)) return;
            // Tag carries the user id as a boxed long; 0 is the placeholder entry and opens
            // nothing.
            if ((long)element.Tag == 0) return;

            Messenger.Default.Send(new GTShowFlyout(GTFlyoutPosition.Top, true,
                new GTUserProjectDetails((long)element.Tag)));
        }

        private void ShowUserRights(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Control element)) return;
            if ((long)element.Tag == 0) return;

            Messenger.Default.Send(new GTShowFlyout(GTFlyoutPosition.Top, true,
                new GTUserRightDetails((long)element.Tag)));
        }

        private void UploadImage(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement element)) return;
            var fileName = element.Tag as string;
            var destFileName = string.Empty;
            try
            {
                if (!(element.DataContext is GTSimpleGroupEntryDto user)) return;
                // The user's folder is created up front so the dialog can open in it; this does
                // nothing if it already exists.
                Directory.CreateDirectory(user.ServerUserDir);
                var dlg = new OpenFileDialog
                {
                    InitialDirectory = user.ServerUserDir,
                    Filter = "Image files (*.jpg, *.jpeg, *.png, *gif) | *.jpg; *.jpeg; *.png; *.gif"
                };

                var result = dlg.ShowDialog();
                if (result != true)
                    return;
                var chosenFile = dlg.FileName;
                var filepath = Path.GetFullPath(Directory.GetParent(chosenFile).FullName);
                var destFilepath = Path.GetFullPath(user.ServerUserDir);
                // A file chosen from inside the user's own folder is ignored; the full paths are
                // compared ignoring case.
                if (string.Equals(filepath, destFilepath, System.StringComparison.OrdinalIgnoreCase)) return;

                destFileName = Path.Combine(user.ServerUserDir, fileName + Path.GetExtension(chosenFile));
                // If the target exists, the copy runs only in the dialog callback after
                // confirmation. Otherwise it copies straight away.
                if (File.Exists(destFileName))
                    Messenger.Default.Send(new GTAskUserMessage("Dialog_File_Already_Exists",
                        "Dialog_File_Already_Exists_Overwrite", MessageDialogStyle.AffirmativeAndNegative, ret =>
                        {
                            if (ret != MessageDialogResult.Affirmative)
                                return;

                            File.Copy(chosenFile, destFileName, true);
                            chosenFile = destFileName;
                        }, GTAskUserMessage.YesNoDialogSettings));
                else
                    File.Copy(chosenFile, destFileName, true);
            }
            catch (Exception ex)
            {
                // destFileName is still empty here if the failure happened before the target name
                // was built.
                Logger.Error("Can not upload user image {0}", destFileName);
                Logger.Debug(ex);
            }
        }

        private void UserList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cell selection is cleared on every selection change, so no rows stay selected.
            UserList.UnselectAllCells();
        }
    }
}
