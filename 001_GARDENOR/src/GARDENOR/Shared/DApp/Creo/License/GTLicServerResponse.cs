/*
 * Bindable record of one license feature as a license server reports it: counts in use and free,
 * its kind, redundant server names and the users holding it. Instances come from parsed status
 * lines or act as NotFound placeholders for requested features, and can be merged with AddToCount
 * and AddUsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Shared.Extensions;
using Shared.ViewModel;
namespace GARDENOR.Shared.DApp.Creo.License
{
    [Serializable]
    public class GTLicServerResponse : GTBindableBaseNoValidation
    {
        private string _featureName;
        private int _free;
        private bool _isBase;
        private bool _isExtension;
        private bool _isOption;
        private bool _notFound;
        private string _translatedFeatureName;
        private string _triadServers;
        private int _used;
        private List<GTPtcLicUser> _user;

        public string FeatureName
        {
            get => _featureName;
            set => SetProperty(ref _featureName, value);
        }

        public int Free
        {
            get => _free;
            set => SetProperty(ref _free, value);
        }

        public bool IsBase
        {
            get => _isBase;
            set => SetProperty(ref _isBase, value);
        }

        public bool IsExtension
        {
            get => _isExtension;
            set => SetProperty(ref _isExtension, value);
        }

        public bool IsOption
        {
            get => _isOption;
            set => SetProperty(ref _isOption, value);
        }

        public bool NotFound
        {
            get => _notFound;
            set => SetProperty(ref _notFound, value);
        }

        public string TranslatedFeatureName
        {
            get => _translatedFeatureName;
            set => SetProperty(ref _translatedFeatureName, value);
        }

        public string TriadServers
        {
            get => _triadServers;
            set => SetProperty(ref _triadServers, value);
        }

        public int Used
        {
            get => _used;
            set => SetProperty(ref _used, value);
        }

        public List<GTPtcLicUser> User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        /// <summary>
        /// Newline-separated holder list that prefers each user's alias to the name and skips users
        /// without a name; it is null, not an empty string, when nobody is listed.
        /// </summary>
        public string UserList
        {
            get
            {
                var sb = new StringBuilder("");
                foreach (var lic in User.Where(u => u.Name != null))
                {
                    sb.Append(lic.Alias.IsEmpty() ? lic.Name : lic.Alias).Append("\n");
                }
                return sb.Length == 0 ? null : sb.ToString().TrimEnd();
            }
        }

        /// <summary>
        /// The copy shares the original's User list instance, so a user added through one shows in
        /// both.
        /// </summary>
        public GTLicServerResponse(GTLicServerResponse orig)
        {
            Free = orig.Free;
            IsExtension = orig.IsExtension;
            IsBase = orig.IsBase;
            IsOption = orig.IsOption;
            FeatureName = orig.FeatureName;
            TranslatedFeatureName = orig.TranslatedFeatureName;
            Used = orig.Used;
            TriadServers = orig.TriadServers;
            User = orig.User;
            NotFound = orig.NotFound;
        }

        /// <summary>
        /// Counts arrive as text. An unparsable Free becomes -1, marking an unknown count, while an
        /// unparsable Used becomes 0.
        /// </summary>
        public GTLicServerResponse(string featureName, string translatedFeatureName, string used, string free, bool isExtension, bool isBase, string triadServers, bool notFound)
        {
            User = new List<GTPtcLicUser>();
            TranslatedFeatureName = translatedFeatureName;
            try
            {
                Free = int.Parse(free);
            }
            catch
            {
                Free = -1;
            }
            IsExtension = isExtension;
            // A feature that is neither an extension nor a base license counts as an option.
            IsOption = !isExtension && !isBase;
            FeatureName = featureName;
            try
            {
                Used = int.Parse(used);
            }
            catch
            {
                Used = 0;
            }
            TriadServers = triadServers;
            IsBase = isBase;
            NotFound = notFound;
        }

        /// <summary>
        /// Merges counts from another response: Used is summed, and Free is summed unless either
        /// side is -1, in which case it stays -1. Example: Free 3 and 2 give 5; Free 3 and -1 give
        /// -1.
        /// </summary>
        public void AddToCount(GTLicServerResponse licServerResponse)
        {
            if (Free == -1 || licServerResponse.Free == -1) Free = -1;
            else Free += licServerResponse.Free;
            Used += licServerResponse.Used;
        }

        /// <summary>
        /// Appends only users that List.Contains does not find in User yet; a null list is ignored.
        /// </summary>
        public void AddUsers(List<GTPtcLicUser> user)
        {
            if (user == null) return;
            foreach (var licUser in user.Where(u => !User.Contains(u)))
            {
                User.Add(licUser);
            }
        }
    }
}
