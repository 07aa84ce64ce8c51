/*
 * A form that creates a user group, a computer group or a unit, chosen by TypeBox index. The
 * constructor fills AccessGroupBox with a placeholder entry plus all authorization groups and
 * preselects one. Create sends the top-position flyout message, then creates a user group or
 * computer group directly and announces it with GTConfigGroupChangedMessage. Units first pass a
 * license check, whose callback CheckAdvExt creates the unit, attaches it to the root, saves its
 * access group and sends the same message itself. Until the user types in TagTxt, its text follows
 * a normalized form of the name.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;
using Shared.ViewModel;
using GTAccessGroupType = Shared.DB.Enums.GTAccessGroupType;

namespace GARDENOR.Configurator.UI.Controls.Dialogs
{
    /// <summary>
    ///     Interaktionslogik für GTCreateGroupView.xaml
    /// </summary>
    public partial class GTCreateGroupView : UserControl
    {
        /// <summary>
        /// Create writes any exception here at Debug level instead of rethrowing it.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Fields

        /// <summary>
        /// Set by the first key released in TagTxt and never cleared. From then on, editing the
        /// name no longer overwrites the tag.
        /// </summary>
        private bool _tagWasChanged;

        #endregion Fields

        public GTCreateGroupView()
        {
            InitializeComponent();

            // The entry with IntId -1 stands first, before the authorization groups loaded from
            // the database.
            ObservableCollection<GTTblAccessGroupDto> accessGroups =
                new ObservableCollection<GTTblAccessGroupDto>
                {
                    new GTTblAccessGroupDto { IntId = -1 }
                };

            foreach (var item in GTDataBase.GetInstance().GetAllAuthorizationGroupViewModel())
            {
                accessGroups.Add(item);
            }

            AccessGroupBox.ItemsSource = accessGroups;
            // Sorting by IntId and skipping one drops the lowest id. For example, ids -1, 3 and 7
            // preselect 3. With no loaded groups, FirstOrDefault gives null and nothing is
            // selected.
            AccessGroupBox.SelectedItem = accessGroups.OrderBy(x => x.IntId).Skip(1).FirstOrDefault();
        }

        private void CheckAdvExt(MessageDialogResult ret)
        {
            // Any dialog result other than Affirmative ends here, without creating a unit.
            if (ret != MessageDialogResult.Affirmative)
                return;

            // An empty tag falls back to the unit name. For example, name "Hall" with an empty tag
            // uses "Hall".
            string txt = TagTxt.Text.IsEmpty() ? NameTxT.Text : TagTxt.Text;
            GTUnitDto group = GTDataBase.GetInstance().CreateUnit(NameTxT.Text, CommentTxT.Text, txt);
            // A missing IntSysEnvId becomes -1, and the lock flag is true only for GTYesNo.Yes.
            GTConfigGroup groupVm = new GTConfigGroup(group.IntId, group.TxtUnitName, group.UnitTyp, group.IntSysEnvId ?? -1, GTConfigType.Unit, group.BlnLocked == GTYesNo.Yes, txt);
            GTDataBase.GetInstance().AddUnitToRoot(groupVm);
            // Reads the item the box is currently showing. The as cast passes null when that item
            // is not a GTTblAccessGroupDto.
            GTDataBase.GetInstance().SaveAccessGroupForGroup(group.IntId, AccessGroupBox.SelectionBoxItem as GTTblAccessGroupDto, GTAccessGroupType.Unit);

            Messenger.Default.Send(new GTConfigGroupChangedMessage(groupVm, GTAccessGroupType.Unit));
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
        }

        private void Create(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top));
            // Stays null on the unit path, so the message below is sent only for user and computer
            // groups. The unit's message comes from CheckAdvExt.
            GTConfigGroup groupVm = null;

            try
            {
                GTAccessGroupType accessType;
                // Index 2 creates a user group and index 1 a computer group. Any other index,
                // including 0, takes the unit path.
                if (TypeBox.SelectedIndex == 2)
                {
                    GTTblUserGroupDto group = ((IGTDataBaseCreate)GTDataBase.GetInstance()).CreateUserGroup(NameTxT.Text, CommentTxT.Text);
                    groupVm = new GTConfigGroup(group.IntUserGroupId, group.TxtUserGroupName, string.Empty, group.IntSystemEnvId ?? -1, GTConfigType.User, group.BlnLocked == GTYesNo.Yes);
                    accessType = GTAccessGroupType.Usergroup;
                }
                else if (TypeBox.SelectedIndex == 1)
                {
                    GTTblComputergroupDto group = ((IGTDataBaseCreate)GTDataBase.GetInstance()).CreateComputerGroup(NameTxT.Text, CommentTxT.Text);
                    groupVm = new GTConfigGroup(group.IntComputerGroupId, group.TxtComputerGroupName, string.Empty, group.IntSystemEnvId ?? -1, GTConfigType.Computer, group.BlnLocked == GTYesNo.Yes);
                    accessType = GTAccessGroupType.Computergroup;
                }
                else
                {
                    // CheckAdvExt receives the dialog result and creates the unit only when that
                    // result is Affirmative.
                    GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning",
                                                      "Global_Lic_Warning_Unit", CheckAdvExt);
                    accessType = GTAccessGroupType.Unit;
                }

                if (groupVm != null)
                    Messenger.Default.Send(new GTConfigGroupChangedMessage(groupVm, accessType));
            }
            catch (Exception ex)
            {
                // Because the flyout message is sent before the try, it still goes out when
                // creation fails.
                Logger.Debug(ex);
            }
        }

        private void NameTxT_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Once the user has typed in TagTxt, the tag stays as they left it.
            if (_tagWasChanged) return;

            // Trims the name, replaces ä, ö, ü and ß, turns spaces into underscores, passes the
            // result through RemoveSpecialCharactersWithReplace, then lowercases it. For example,
            // "Größe Halle" is "Groesse_Halle" before the last two steps.
            TagTxt.Text = NameTxT.Text.Trim().Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue").Replace("ß", "ss").Replace(' ', '_')
                                 .RemoveSpecialCharactersWithReplace('_').ToLower();
        }

        private void TagTxt_OnKeyUp(object sender, KeyEventArgs e)
        {
            // Any key released in the tag box counts as a manual edit, including navigation keys.
            _tagWasChanged = true;
        }

        private void TypeBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can fire while InitializeComponent is still building the tree, before
            // TagGroup has been assigned.
            if (TagGroup == null) return;

            // The tag and access-group inputs are shown only at index 0. That index takes the unit
            // path, and only CheckAdvExt reads those two inputs.
            TagGroup.Visibility = ((ComboBox)sender).SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            AccessGroup.Visibility = ((ComboBox)sender).SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
