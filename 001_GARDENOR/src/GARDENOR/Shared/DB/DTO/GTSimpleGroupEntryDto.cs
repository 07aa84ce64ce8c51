/*
 * Bindable entry for one member of a group, used for users and computers. It computes a display
 * name from the name and aliases and validates the name against existing database entries. For
 * users it also finds a per-user server directory, a profile picture and the right groups the user
 * belongs to. Validation runs in two places: the column indexer returns translated error text for
 * the Name column, and ChangeSetting sets IsValid, applying the duplicate check only to new
 * entries.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using GARDENOR.ViewModel;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GTSimpleGroupEntryDto : GTBindableBase
    {
        private string _alias;
        private string _aliasLong;
        private string _aliasShort;
        private string _comment;
        private string _displayName;
        private string _email;
        private long _groupId;
        private string _groupName;
        private long _id;
        private bool _isGardenorAdmin;
        private bool _isSelected;
        private bool _locked;
        private string _name;
        private string _serverUserDir;
        private ICommand _textBoxButtonCmdWithParameter;
        private ObservableCollection<GTUserRightGroupDto> _userGroupsViewModel;
        private string _userImage;

        /// <summary>
        /// Shortcut for a new entry: empty aliases, comment, email and group name, not locked, not
        /// admin, Id 0.
        /// </summary>
        public GTSimpleGroupEntryDto(string name, GTGroupType type, long groupId)
            : this(name, "", "", "", "", "", false, false, type, 0, groupId, "")
        {
        }

        public GTSimpleGroupEntryDto(string name, string alias, string aliasShort,
            string aliasLong, string comment, string email, bool blnLocked, bool isGardenorAdmin,
            GTGroupType type, long id, long groupId, string groupName)
        {
            // Each of Name, Alias, AliasShort and AliasLong recomputes DisplayName on assignment,
            // so DisplayName is final once AliasLong is set. UpdateUser runs only for the User
            // type, not for AllUsers or computers.
            Name = name;
            Alias = alias;
            AliasShort = aliasShort;
            AliasLong = aliasLong;
            Email = email;
            Comment = comment;
            Locked = blnLocked;
            IsGardenorAdmin = isGardenorAdmin;
            Type = type;
            Id = id;
            GroupId = groupId;
            GroupName = groupName;
            if (type == GTGroupType.User) UpdateUser();
        }

        public string Alias
        {
            get => _alias;
            set
            {
                SetProperty(ref _alias, value);
                CalcDisplayName();
            }
        }

        public string AliasLong
        {
            get => _aliasLong;
            set
            {
                SetProperty(ref _aliasLong, value);
                CalcDisplayName();
            }
        }

        public string AliasShort
        {
            get => _aliasShort;
            set
            {
                SetProperty(ref _aliasShort, value);
                CalcDisplayName();
            }
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public override string Error => string.Empty;

        public long GroupId
        {
            get => _groupId;
            set => SetProperty(ref _groupId, value);
        }

        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }

        public long Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public bool IsGardenorAdmin
        {
            get => _isGardenorAdmin;
            set => SetProperty(ref _isGardenorAdmin, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public override string this[string columnName]
        {
            get
            {
                // Only the Name column is checked; other columns return null. An empty name is
                // handled by CheckName. Otherwise user and all-users entries fail if
                // UsernameExists(Id, Name), and computer entries fail if ComputerNameExists(Id,
                // Name), each returning a translated message. Other types accept any non-empty
                // name.
                if (columnName != "Name") return null; // Only Validate in this column

                // Check the name
                if (Name.IsEmpty()) return CheckName();
                switch (Type)
                {
                    case GTGroupType.AllUsers:
                    case GTGroupType.User:
                        if (GTDataBase.GetInstance().UsernameExists(Id, Name))
                            return GTLangUtil.GetTranslation("Validation_User_Already_Exists");

                        break;

                    case GTGroupType.Computer:
                        if (GTDataBase.GetInstance().ComputerNameExists(Id, Name))
                            return GTLangUtil.GetTranslation("Validation_Cmp_Already_Exists");

                        break;
                }

                return null;
            }
        }

        public bool Locked
        {
            get => _locked;
            set => SetProperty(ref _locked, value);
        }

        public string Name
        {
            get => _name;
            set
            {
                SetProperty(ref _name, value);
                CalcDisplayName();
            }
        }

        public string ServerUserDir
        {
            get => _serverUserDir;
            set => SetProperty(ref _serverUserDir, value);
        }

        /// <summary>
        /// The parameter is the field name. For user types, "Alias" fills Alias with the current
        /// user name and any other string fills Name; computer entries always get the machine name.
        /// A non-string parameter or another type does nothing. The command is built once and
        /// cached.
        /// </summary>
        public ICommand TextBoxButtonCmdWithParameter =>
            _textBoxButtonCmdWithParameter ?? (_textBoxButtonCmdWithParameter = new GTSimpleCommand
            {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x =>
                {
                    var bname = x as string;
                    if (bname == null) return;
                    switch (Type)
                    {
                        case GTGroupType.AllUsers:
                        case GTGroupType.User:
                            if (bname == "Alias") Alias = Environment.UserName;
                            else Name = Environment.UserName;

                            break;

                        case GTGroupType.Computer:
                            Name = Environment.MachineName;
                            break;
                    }
                }
            });

        public GTGroupType Type { get; }

        public ObservableCollection<GTUserRightGroupDto> UserGroupsViewModel
        {
            get => _userGroupsViewModel;
            set => SetProperty(ref _userGroupsViewModel, value);
        }

        public string UserImage
        {
            get => _userImage;
            set => SetProperty(ref _userImage, value);
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // A change reported as "isValid" is ignored; any other change revalidates. The
            // duplicate lookup runs only when Id is 0, so an existing entry with a non-empty name
            // is always set valid here, even when the indexer reports a clash.
            if (propertyName == "isValid") return;

            // Validation Rule
            if (Name.IsEmpty()) IsValid = false;
            else
                switch (Type)
                {
                    case GTGroupType.AllUsers:
                    case GTGroupType.User:
                        if (Id == 0 && GTDataBase.GetInstance().UsernameExists(Id, Name))
                        {
                            IsValid = false;
                            return;
                        }

                        IsValid = true;
                        break;

                    case GTGroupType.Computer:
                        if (Id == 0 && GTDataBase.GetInstance().ComputerNameExists(Id, Name))
                        {
                            IsValid = false;
                            return;
                        }

                        IsValid = true;
                        break;

                    default:
                        IsValid = true;
                        break;
                }
        }

        public GTSimpleGroupEntryDto Clone()
        {
            // Shallow copy: the clone shares the same UserGroupsViewModel collection and cached
            // command instance with the original.
            return (GTSimpleGroupEntryDto) MemberwiseClone();
        }

        public void UpdateUser()
        {
            // Cloud or Cell stuff
            var appDataDir = GTAppUtil.GetUserFolder();
            try
            {
                if (GTGlobals.GetSyncServer?.First(x => x.IsMain).TxtPath != null &&
                    GTGlobals.GetSyncServer?.First(x => x.IsMain).Active == GTYesNo.Yes)
                    appDataDir = GTAppUtil.GetUserData(Path.Combine(
                        GTGlobals.GetSyncServer.First(x => x.IsMain).TxtPath, GTAppUtil.GetAppSystem()));
            }
            catch
            {
                appDataDir = GTAppUtil.GetUserFolder();
            }

            // The user directory is the parent of the base folder plus the lower-cased name, so a
            // parent of ...\Users and the name "Bob" give ...\Users\bob.
            var sRealAppDataParent = Directory.GetParent(appDataDir).FullName;
            var sName = Name.ToLower();
            ServerUserDir = Path.Combine(sRealAppDataParent, sName);
            // Looks for <name>.png, then .jpg, then .gif in that directory; if none exists,
            // UserImage keeps whatever value it had.
            if (File.Exists(Path.Combine(ServerUserDir, sName + ".png")))
                UserImage = Path.Combine(ServerUserDir, sName + ".png");
            else if (File.Exists(Path.Combine(ServerUserDir, sName + ".jpg")))
                UserImage = Path.Combine(ServerUserDir, sName + ".jpg");
            else if (File.Exists(Path.Combine(ServerUserDir, sName + ".gif")))
                UserImage = Path.Combine(ServerUserDir, sName + ".gif");

            // The collection is replaced, not cleared, on every call.
            UserGroupsViewModel = new ObservableCollection<GTUserRightGroupDto>();
            var memberOf = GTDataBase.GetInstance().GetRightGroupsForUser(Name);
            foreach (var userGroup in memberOf)
            {
                SolidColorBrush groupColor;
                try
                {
                    // TxtPathToImg holds a color string, such as the hex value written by the
                    // right group's color picker. Anything that fails to convert, including null,
                    // falls back to black.
                    groupColor = new SolidColorBrush((Color) ColorConverter.ConvertFromString(userGroup.TxtPathToImg));
                }
                catch
                {
                    groupColor = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }

                UserGroupsViewModel.Add(new GTUserRightGroupDto
                {
                    GroupColor = groupColor,
                    GroupName = userGroup.TxtRightGroupName
                });
            }
        }

        private void CalcDisplayName()
        {
            // Precedence is AliasLong, then Alias, then Name. With Name "abc" and both aliases
            // empty the result is "abc"; setting Alias to "A" gives "A"; a non-empty AliasLong
            // overrides both. AliasShort never takes part.
            var sDisplayAliasName = Alias.IsEmpty() ? Name : Alias;
            DisplayName = AliasLong.IsEmpty() ? sDisplayAliasName : AliasLong;
        }

        private string CheckName()
        {
            // An existing entry (Id not 0) with an empty name is always an error. A new entry is
            // an error only once something else is filled in: a non-empty alias, comment or email,
            // the admin flag, or Locked. A fully blank new row returns null, so it shows no error
            // before editing starts.
            if (Id != 0) return GTLangUtil.GetTranslation("Validation_Required");
            if (Id == 0)
                if (!(Alias.IsEmpty() && !IsGardenorAdmin && Comment.IsEmpty() && Email.IsEmpty()) || Locked)
                    return GTLangUtil.GetTranslation("Validation_Required");

            return null;
        }
    }
}
