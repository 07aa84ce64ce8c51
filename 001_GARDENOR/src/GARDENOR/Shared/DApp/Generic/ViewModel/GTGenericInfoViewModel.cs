/*
 * Sortable view model base that shows the current Windows user's display name and picture. The
 * constructor looks up the user in the database for a name, then searches the given folder and
 * after that the app user folder for an image named after the user. Subclasses supply SortPos and
 * FetchData.
 */
using System;
using System.IO;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.Util;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;

namespace GARDENOR.Shared.DApp.Generic.ViewModel
{
    public abstract class GTGenericInfoViewModel : GTAppViewModel, IGTIsSortable
    {
        private string _userImage;
        private string _username;

        protected GTGenericInfoViewModel(string userFolder)
        {
            GTTblUserDto u = GTDataBase.GetInstance().GetUserByName(System.Environment.UserName);
            string aliasStr = u?.TxtSutAlias?.Trim() ?? "";
            string aliasLong = u?.TxtSutAliasLong?.Trim() ?? "";
            string fullName = u?.TxtSutAliasLong?.Trim() ?? "";
            // The result is the trimmed TxtSutAliasLong, else the trimmed TxtSutAlias, else
            // Environment.UserName; a user missing from the database gives the Windows name.
            Username = !aliasLong.IsEmpty()
                ? aliasLong
                : (!aliasStr.IsEmpty() ? aliasStr
                    : (!fullName.IsEmpty() ? fullName : System.Environment.UserName));
            string user = System.Environment.UserName.ToLower();
            UserImage = SearchImage(userFolder, user);
            // The app user folder is searched only when the given folder had no match; UserImage
            // stays empty if neither folder has one.
            if (!UserImage.IsEmpty()) return;
            string searchFolder = GTAppUtil.GetUserFolder(false);
            UserImage = SearchImage(searchFolder, user);
        }

        public abstract int SortPos { get; set; }
        public int GroupPos { get; set; }

        public string UserImage
        {
            get { return _userImage; }
            set { SetProperty(ref _userImage, value); }
        }

        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        public abstract void FetchData(long id);

        /// <summary>
        /// Tries .png, then .jpg, then .gif with the lowercased name; for example, user Admin
        /// yields admin.png when that file exists. An empty dir gives an empty string.
        /// </summary>
        private static string SearchImage(string dir, string userName)
        {
            if (dir.IsEmpty()) return string.Empty;
            if (File.Exists(Path.Combine(dir, userName + ".png")))
                return Path.Combine(dir, userName + ".png");
            if (File.Exists(Path.Combine(dir, userName + ".jpg")))
                return Path.Combine(dir, userName + ".jpg");
            return File.Exists(Path.Combine(dir, userName + ".gif"))
                ? Path.Combine(dir, userName + ".gif")
                : string.Empty;
        }
    }
}
