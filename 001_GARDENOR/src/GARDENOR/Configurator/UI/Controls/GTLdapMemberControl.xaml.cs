/*
 * Shows the members and LDAP queries of one group, and lets the user edit them when the control is
 * editable. The constructor asks the GTLdapGroupEntryViewModel found in DataContext to fetch the
 * group, then shows or hides the edit columns and enables the two lists according to the editable
 * flag. Row handlers pass the bound DTO or query view model to the matching save or remove call.
 * Query saves are gated on the AdvancedExt status, with a confirmation prompt otherwise. Image
 * upload copies a picked file into the entry's ServerUserDir under the name held in the sender's
 * Tag.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls
{
    /// <summary>
    /// Interaction logic for GTLdapMemberControl.xaml
    /// </summary>
    public partial class GTLdapMemberControl : UserControl
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set while the licence prompt from SaveQuery is pending and cleared in its callback, so
        /// repeated save events do not stack a second prompt.
        /// </summary>
        private bool _askUser;

        public GTLdapMemberControl(long groupId, bool editable)
        {
            InitializeComponent();
            // Fetch only acts if DataContext is already a GTLdapGroupEntryViewModel; otherwise the
            // null-conditional call does nothing.
            Fetch(groupId);
            UserPic.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            SutAliasLong.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            SutAliasShort.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            Email.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            GroupName.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            DeleteColum.Visibility = editable ? Visibility.Visible : Visibility.Collapsed;
            UserList.IsEnabled = editable;
            QueryList.IsEnabled = editable;
        }

        public void Fetch(long groupId)
        {
            (DataContext as GTLdapGroupEntryViewModel)?.Fetch(groupId);
        }

        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            // Commits the row's pending edit rather than discarding it, so edits reach the bound
            // item before the row loses focus.
            var items = (DataGrid) sender;
            items.CommitEdit(DataGridEditingUnit.Row, true);
        }

        private void Delete(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The Tag carries the entry id as text, and "0" marks a row with no stored id, which
            // is skipped; a non-numeric Tag would make long.Parse throw.
            if (btn?.Tag != null && btn.Tag.ToString() != "0")
                (DataContext as GTLdapGroupEntryViewModel)?.OnRemoveComputerFromGroup(long.Parse(btn.Tag.ToString()));
        }

        private static bool FieldContains(string fieldText, string filter)
        {
            // Case-insensitive match by upper-casing both sides, and a null field counts as no
            // match; for example, field "Anna.Smith" and filter "smi" give "ANNA.SMITH" containing
            // "SMI", which is true.
            return fieldText?.ToUpper().Contains(filter.ToUpper()) ?? false;
        }

        private void FilterView(object sender, TextChangedEventArgs e)
        {
            var items = UserList?.ItemsSource;
            if (items == null) return;
            // The filter goes on the default view shared by every control bound to the same
            // source, so the change shows in all of them.
            var cv = CollectionViewSource.GetDefaultView(items);
            // Fewer than three characters clears the filter, so "ab" shows every row and "abc"
            // starts filtering.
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
                        // Items that are not GTSimpleGroupEntryDto are hidden while a filter is
                        // active; a row is kept if any of the five text fields matches.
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

        private void Save(object sender, RoutedEventArgs e)
        {
            var ctl = sender as Control;
            if (ctl == null) return;
            var gte = ctl.DataContext as GTSimpleGroupEntryDto;
            if (gte == null) return;
            // Rows whose name IsEmpty reports as empty are not saved, so a blank new row does not
            // create a user.
            if (gte.Name.IsEmpty()) return;
            GTLdapGroupEntryViewModel.SaveShadowUser(gte);
        }

        private void SaveQuery(object sender, RoutedEventArgs e)
        {
            var ctl = sender as Control;
            if (ctl == null) return;
            var ctx = ctl.DataContext as GTLdapGroupQueryViewModel;
            if (ctx == null) return;
            if (ctx.Query.IsEmpty()) return;
            // With the AdvancedExt status the query is saved at once; otherwise the user must
            // confirm the licence warning, and only an Affirmative answer saves.
            if (GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AdvancedExt))
            {
                ctx.SaveGroup();
            }
            else
            {
                if (_askUser) return;
                _askUser = true;
                GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning", "Global_Lic_Warning_Ldap",
                ret =>
                {
                    if (ret == MessageDialogResult.Affirmative)
                        ctx.SaveGroup();
                    // Reset after any answer, so the next save event can prompt again.
                    _askUser = false;
                });
            }
        }

        private void UploadImage(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var ctl = sender as Control;
            if (ctl == null) return;
            // The Tag supplies the target file name without extension; the extension comes from
            // the picked file.
            var fileBaseName = ctl.Tag as string;

            var destFileName = string.Empty;

            try
            {
                var gte = ctl.DataContext as GTSimpleGroupEntryDto;
                if (gte == null) return;

                // Created before the dialog opens so that InitialDirectory points at an existing
                // folder.
                System.IO.Directory.CreateDirectory($@"{gte.ServerUserDir}");
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    InitialDirectory = $@"{gte.ServerUserDir}",
                    Filter = "Image files (*.jpg, *.png) | *.jpg; *.png"
                };
                if (openFileDialog.ShowDialog() != true) return;
                var chosenFile = openFileDialog.FileName;

                var chosenFileDir = System.IO.Path.GetFullPath($@"{System.IO.Directory.GetParent(chosenFile).FullName}");
                var userPicServerPath = System.IO.Path.GetFullPath($@"{gte.ServerUserDir}");
                // Picking a file already in ServerUserDir ends the upload. Both paths are
                // normalised with GetFullPath and compared case-insensitively, so relative or
                // differently cased forms of the same folder still match.
                if (string.Equals(chosenFileDir, userPicServerPath, StringComparison.OrdinalIgnoreCase)) return;

                // For example, Tag "jdoe" and picked file "C:\pics\me.PNG" give
                // "<ServerUserDir>\jdoe.PNG".
                destFileName = System.IO.Path.Combine($@"{gte.ServerUserDir}", $@"{fileBaseName}{System.IO.Path.GetExtension(chosenFile)}");


                // An existing target is only replaced after the user confirms. The callback has
                // its own try/catch because it may run after this method's try block has been
                // left.
                if (System.IO.File.Exists(destFileName))
                    Messenger.Default.Send(
                        new GTAskUserMessage("Dialog_File_Already_Exists", "Dialog_File_Already_Exists_Overwrite",
                            MessageDialogStyle.AffirmativeAndNegative,
                            ret =>
                            {
                                if (ret != MessageDialogResult.Affirmative) return;
                                try
                                {
                                    System.IO.File.Copy(chosenFile, destFileName, overwrite: true);
                                    chosenFile = destFileName;
                                }
                                catch (Exception copyEx)
                                {
                                    Logger.Error("Can not upload user image {0}", destFileName);
                                    Logger.Debug(copyEx);
                                }
                            }, GTAskUserMessage.YesNoDialogSettings));
                else
                    System.IO.File.Copy(chosenFile, destFileName, overwrite: true);
            }
            catch (Exception ex)
            {
                // destFileName is still empty here if the failure happened before the target name
                // was built.
                Logger.Error("Can not upload user image {0}", destFileName);
                Logger.Debug(ex);
            }
        }
    }
}
