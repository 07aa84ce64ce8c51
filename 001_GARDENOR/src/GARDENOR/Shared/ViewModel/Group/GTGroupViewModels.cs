/*
 * View models for group and unit configuration, mostly fed from the GTDataBase singleton. Several
 * classes are observable collections that clear and refill themselves on fetch; one holds user
 * group names and others hold config groups. GTLdapUserViewModel loads directory users on a worker
 * task and merges them on the UI thread. It keeps one entry per account and records each group it
 * was found in. GTUnitViewModel loads one unit and then writes each later edit back to the
 * database. GTCurrentSearchViewModel only holds search texts with change notification.
 */
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Ldap;

using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Util;
using Shared.DB;
using Shared.Extensions;
using Shared.Messages;
using Shared.ViewModel;

using MahApps.Metro.Controls.Dialogs;

using NLog;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.WindowsAPICodePack.Dialogs;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Input;

namespace GARDENOR.Shared.ViewModel.Group
{

    public class GTAllUserGroupsViewModel : ObservableCollection<string>, IGTHasFetch
    {
        #region ctor
        public GTAllUserGroupsViewModel()
        {
            FetchData();
        }

        public void FetchData()
        {
            Clear();
            // An empty string is always the first entry, ahead of the user group names from the
            // database.
            Add(string.Empty);

            foreach (var group in GTDataBase.GetInstance().GetAllUserGroup().Select(x => x.TxtUserGroupName))
            {
                Add(group);
            }
        }

        #endregion
    }

    public class GTDraggableConfigGroupViewModel : ObservableCollection<GTConfigGroup>
    {
        #region ctor

        public GTDraggableConfigGroupViewModel()
        {
            Fetch();
        }

        #endregion

        public void Fetch()
        {
            Clear();

            // Only Unit-type config groups are listed, sorted by name.
            foreach (GTConfigGroup cfgGroup in GTDataBase.GetInstance()
                                                       .GetConfigGroups()
                                                       .Where(x => x.ConfigType == GTConfigType.Unit).OrderBy(x => x.Name))
            {
                Add(cfgGroup);
            }
        }
    }

    public class GTCurrentSearchViewModel : GTBindableBaseNoValidation
    {
        #region properties

        /// <summary>
        /// Plain holders for the current search texts; setting one raises change notification and
        /// does nothing else.
        /// </summary>
        public string ComputerUserSearch
        {
            get => _computerUserSearch;
            set => SetProperty(ref _computerUserSearch, value);
        }

        public string LdapSearch
        {
            get => _ldapSearch;
            set => SetProperty(ref _ldapSearch, value);
        }

        public string NamedUserSearch
        {
            get => _namedUserSearch;
            set => SetProperty(ref _namedUserSearch, value);
        }

        public string ProjectSearch
        {
            get => _projectSearch;
            set => SetProperty(ref _projectSearch, value);
        }

        #endregion

        private string _computerUserSearch;
        private string _ldapSearch;
        private string _namedUserSearch;
        private string _projectSearch;

        public GTCurrentSearchViewModel()
        {
        }
    }

    public class GTConfigGroupsViewModel : ObservableCollection<GTConfigGroup>
    {
        #region ctor

        public GTConfigGroupsViewModel()
        {
            Fetch();
        }

        #endregion

        public void Fetch()
        {
            Clear();
            // A fixed global group named "Standard" with id 1 always comes first, followed by
            // every config group from the database, unfiltered.
            Add(new GTConfigGroup(1, "Standard", string.Empty, 1, GTConfigType.Global, false));

            foreach (GTConfigGroup cfgGroup in GTDataBase.GetInstance().GetConfigGroups())
            {
                Add(cfgGroup);
            }
        }
    }

    public class GTLdapUserViewModel : ObservableCollection<GTSimpleGroupEntryDto>
    {
        #region properties

        #endregion

        #region member

        /// <summary>
        /// Id of the group the list currently belongs to. It decides whether new results replace or
        /// merge with the list, and lets late results for another group be dropped.
        /// </summary>
        private long _groupId;

        #endregion
        
        #region methods

        public void LoadAllUsers(string query, long groupId)
        {
            // Loading the same group again keeps the current entries so results merge; a different
            // group starts from an empty list.
            if (_groupId != groupId)
            {
                Clear();
                _groupId = groupId;
            }

            // A query containing "DC=" in any case is treated as a distinguished name and its
            // members are listed. Anything else is looked up as a group name. The directory and
            // database work runs on a pool thread, and the query is passed on as the group name to
            // record.
            Task.Run(() => FillList(query.ToUpper().Contains("DC=") ? SearchByQueryString(query) : SearchByGroupName(query), groupId, query));
        }

        public void Reset()
        {
            // Resetting the id to 0 also makes any pending FillList for an earlier group discard
            // its results.
            _groupId = 0;
            Clear();
        }

        #endregion

        #region helper methods

        private static GTSimpleGroupEntryDto CombineWithShadowUser(UserPrincipal p)
        {
            // A shadow user with IntId of 0 or less means no database record exists yet for this
            // SID. One is then built from the directory account and created.
            var shadowUser = GTDataBase.GetInstance().GetShadowUser(p.Sid.Value);

            if (shadowUser.IntId <= 0 )
            {
                var directoryEntry = p.GetUnderlyingObject() as System.DirectoryServices.DirectoryEntry;

                var initials = directoryEntry?.Properties["initials"];
                var initialsString = "";
                if (initials != null && initials.Count > 0)
                    initialsString = directoryEntry.Properties["initials"][0].ToString();

                shadowUser.ObjectSid = p.Sid.Value;
                shadowUser.TxtComment = p.Description;
                shadowUser.TxtSutAlias = p.DisplayName;
                shadowUser.TxtSutAliasShort = initialsString;
                shadowUser.TxtSutAliasLong = p.DisplayName;
                // Only an explicitly disabled account counts as locked; Enabled of null gives No.
                shadowUser.BlnLocked = p.Enabled == false ? GTYesNo.Yes : GTYesNo.No;

                // The record returned by CreateShadowUser replaces the local one, so its IntId is
                // the one placed in the result.
                shadowUser = GTDataBase.GetInstance().CreateShadowUser(shadowUser);
            }

            return new GTSimpleGroupEntryDto(p.SamAccountName, shadowUser.TxtSutAlias,
                                             shadowUser.TxtSutAliasShort, shadowUser.TxtSutAliasLong,
                                             shadowUser.TxtComment, p.EmailAddress,
                                             shadowUser.BlnLocked == GTYesNo.Yes, false,
                                             GTGroupType.User, shadowUser.IntId, -1, "");
        }

        /// <summary>
        /// Fills the list with the given entries to prevent the clearance of the list while the <see cref="IEnumerable{T}"/> still is open.
        /// </summary>
        /// <param name="entries"></param>
        private void FillList(IEnumerable<GTSimpleGroupEntryDto> entries, long groupId, string groupName)
        {
           DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // Cancel add when group is not active
                if (_groupId != groupId) return;

                foreach (var entry in entries)
                {
                    try
                    {
                        // Names match case-insensitively. First throws when there is no match, and
                        // the catch below adds the entry as new.
                        var elem = this.First(x => string.Equals(x.Name, entry.Name,
                                                                 StringComparison.OrdinalIgnoreCase));

                        var arr = elem.GroupName.Split('|').Select(x => x.Trim());

                        // GroupName is a " | "-separated list compared after trimming; adding "B"
                        // to "A" gives "A | B", and adding "A" again changes nothing.
                        if (!arr.Contains(groupName))
                        {
                            elem.GroupName = elem.GroupName + " | " + groupName;
                        }
                    }
                    catch // item does not exist, so we can add it
                    {
                        entry.GroupId   = groupId;
                        entry.GroupName = groupName;
                        Add(entry);
                    }
                }
            });
        }

        private static List<GTSimpleGroupEntryDto> SearchByGroupName(string query)
        {
            var userPrincipals = GTLdapRequester.ListGroup(query);

            return userPrincipals.Select(CombineWithShadowUser).ToList();
        }

        private static List<GTSimpleGroupEntryDto> SearchByQueryString(string query)
        {
            var userPrincipals = GTLdapRequester.GetMemberOfGroup(query);

            return userPrincipals.Select(CombineWithShadowUser).ToList();
        }

        #endregion

    }

    public class GTUnitViewModel : GTBindableBaseNoValidation
    {
        #region properties
        public GTTblAccessGroupDto AccessGroup
        {
            get => _accessGroup;
            set => SetProperty(ref _accessGroup, value);
        }

        public ObservableCollection<GTTblAccessGroupDto> AccessGroups
        {
            get => _accessGroups;
            set => SetProperty(ref _accessGroups, value);
        }

        public bool IsMultiUnit
        {
            get => _isMultiUnit;
            set => SetProperty(ref _isMultiUnit, value);
        }

        public bool Locked
        {
            get => _locked;
            set => SetProperty(ref _locked, value);
        }

        public ICommand TextBoxButtonCmdWithParameter
        {
            get
            {
                // The command is created on first read and cached in the public field. It acts
                // only on the string parameter "ConfigDir", which opens the folder picker.
                return TxTBoxButtonCmdWithParameter ?? (TxTBoxButtonCmdWithParameter = new GTSimpleCommand
                                                        {
                                                            CanExecuteDelegate = x => true,
                                                            ExecuteDelegate = x => {
                                                                         if (!(x is string key)) return;

                                                                         if (key == "ConfigDir") ChangeConfigDir();
                                                                     }
                                                        });
            }
        }
        public string TxtComment
        {
            get => _txtComment;
            set => SetProperty(ref _txtComment, value);
        }
        public string TxtConfigPath
        {
            get => _txtConfigPath;
            set => SetProperty(ref _txtConfigPath, value);
        }
        public string TxtUnitName
        {
            get => _txtUnitName;
            set => SetProperty(ref _txtUnitName, value);
        }

        public string UnitTyp
        {
            get => _unitTyp;
            set => SetProperty(ref _unitTyp, value);
        }

        public ObservableCollection<string> AllUnitTyps { get; set; } = new ObservableCollection<string>();
        #endregion

        #region member
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private GTTblAccessGroupDto _accessGroup;
        private ObservableCollection<GTTblAccessGroupDto> _accessGroups;
        private bool _isInit;
        private bool _isMultiUnit;
        private bool _locked;
        private string _txtComment;
        private string _txtConfigPath;
        private string _txtUnitName;
        private GTUnitDto _unit;
        private string _unitTyp;

        #endregion

        #region command

        public ICommand TxTBoxButtonCmdWithParameter;

        #endregion

        #region ctor

        public GTUnitViewModel()
        {
            AccessGroups = new ObservableCollection<GTTblAccessGroupDto>();

        }

        #endregion

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // Edits made while FetchData is loading are ignored, so loading never writes back;
            // "IsValid" changes never save.
            if (!_isInit || propertyName == "IsValid") return;

            // An access group change saves only the unit's access group mapping.
            if (propertyName == "AccessGroup")
            {
                SaveAccessGroup();
            }
            else
            {

                // Any other property change copies all five editable values into the unit. It
                // saves the whole unit and broadcasts GTConfigGroupChangedMessage.
                _unit.BlnLocked = Locked ? GTYesNo.Yes : GTYesNo.No;
                _unit.TxtUnitName = _txtUnitName;
                _unit.TxtComment = _txtComment;
                _unit.TxtConfigPath = _txtConfigPath;
                _unit.UnitTyp = _unitTyp;

                GTDataBase.GetInstance().SaveUnitGroup(_unit);
                Messenger.Default.Send(new GTConfigGroupChangedMessage());
            }
        }

        public void FetchData(GTUnitDto unit)
        {
            // Saving stays off until loading finishes. _isInit is set true even after a caught
            // exception, so later edits still save.
            _isInit = false;
            try
            {
                FetchAllUnitTypsForAutoComplete();

                _unit = unit;
                Locked = unit.BlnLocked == GTYesNo.Yes;
                TxtUnitName = unit.TxtUnitName;
                TxtComment = unit.TxtComment;
                TxtConfigPath = unit.TxtConfigPath;
                UnitTyp = unit.UnitTyp;

                AccessGroups.Clear();
                // An entry with IntId -1 is placed ahead of the authorization groups.
                AccessGroups.Add(new GTTblAccessGroupDto { IntId = -1 });

                foreach (var group in GTDataBase.GetInstance().GetAllAuthorizationGroupViewModel()) AccessGroups.Add(group);
                AccessGroup = GTDataBase.GetInstance().GetAccessGroupForGroup(unit.IntId, GTAccessGroupType.Unit);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }

            _isInit = true;
        }

        private void ChangeConfigDir()
        {
            string folder = OpenFolderDialog(GTAppUtil.GetUnitsFolder());
            if (folder == null) return;

            // Only the folder name is stored, not the full path; for example a pick of
            // C:\Units\Line3 stores "Line3". Cancelling leaves the path unchanged.
            TxtConfigPath = folder;
        }
        private void FetchAllUnitTypsForAutoComplete()
        {
            // The existing collection is cleared and reused when present, so bound controls keep
            // the same instance.
            if (AllUnitTyps == null)
                AllUnitTyps = new ObservableCollection<string>();
            else
                AllUnitTyps.Clear();

            var unitNames = GTDataBase.GetInstance().GetAllUnitTypes();
            foreach (var type in unitNames.Where(x => !x.IsEmpty()))
            {
                AllUnitTyps.Add(type);
            }
        }

        /// <summary>
        /// Opens a folder dialog
        /// </summary>
        /// <param name="rootDir">directory where the dialog should start</param>
        /// <param name="folderNameOnly">only parse the folder name, default is true</param>
        /// <returns></returns>
        private static string OpenFolderDialog(string rootDir, bool folderNameOnly = true)
        {
            var dialog = new CommonOpenFileDialog
            {
                InitialDirectory = rootDir,
                IsFolderPicker = true,
                Multiselect = false
            };

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                return folderNameOnly ? System.IO.Path.GetFileName(dialog.FileName) : dialog.FileName;
            return null;
        }

        private void SaveAccessGroup()
        {
            GTDataBase.GetInstance().SaveAccessGroupForGroup(_unit.IntId, AccessGroup, GTAccessGroupType.Unit);
        }
    }
}
