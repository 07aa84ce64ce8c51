/*
 * Manages the LDAP query strings attached to a group. GTLdapGroupEntryViewModel is a collection of
 * per-query view models. Its Fetch rebuilds the collection from the database, reloads each query's
 * users into the shared LDAP user view model, and appends one blank entry for a new query. Each
 * GTLdapGroupQueryViewModel mirrors Query and Comment into its DTO as they change. SaveGroup
 * stores the DTO, then asks the entry collection resolved from SimpleIoc to refetch, which
 * replaces every query view model, including the one that saved.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Shared.i18n;
using Shared.ViewModel;
using System.Collections.ObjectModel;
using System.Linq;
using DB = GARDENOR.Shared.DB;

namespace GARDENOR.ViewModel
{
    public class GTLdapGroupQueryViewModel : GTBindableBaseNoValidation
    {
        #region Private Fields

        private readonly bool _init;

        private string _comment;

        private long _groupId;

        private bool _locked;

        private string _query;

        #endregion

        #region Public Properties

        public string Comment
        {
            get { return _comment; }
            set
            {
                // The DTO is written before SetProperty, so QueryDto must already be set; the
                // constructor assigns it first.
                QueryDto.Comment = value;
                SetProperty(ref _comment, value);
            }
        }

        public long GroupId
        {
            get { return _groupId; }
            set { SetProperty(ref _groupId, value); }
        }

        public bool Locked
        {
            get { return _locked; }
            set { SetProperty(ref _locked, value); }
        }

        public string Query
        {
            get { return _query; }
            set
            {
                QueryDto.Query = value;
                SetProperty(ref _query, value);
            }
        }

        public DB.DTO.GTLdapQueryDto QueryDto { get; private set; }

        #endregion

        #region Public Constructors

        public GTLdapGroupQueryViewModel(DB.DTO.GTLdapQueryDto query, long groupId)
        {
            // Must come before Query and Comment, because their setters write into QueryDto.
            QueryDto = query;
            GroupId = groupId;

            Query = query.Query;
            Comment = query.Comment;

            _init = true;
        }

        #endregion

        #region Internal Methods

        internal void SaveGroup()
        {
            if (!_init)
                return;

            // Locked is passed to the save but is never loaded from the DTO here, so it stays
            // false unless a binding sets it.
            DB.DTO.GTLdapQueryDto dto = DB.GTDataBase.GetInstance().SaveLdapQuery(QueryDto, GroupId, Locked);

            QueryDto = dto;
            // Update refetches the whole group, so this view model is replaced in the collection
            // after saving.
            SimpleIoc.Default.GetInstance<GTLdapGroupEntryViewModel>().Update(dto, GroupId);
        }

        #endregion
    }

    public class GTLdapGroupEntryViewModel : ObservableCollection<GTLdapGroupQueryViewModel>
    {
        #region Public Methods

        public void Fetch(long groupId)
        {
            GARDENOR.Shared.ViewModel.Group.GTLdapUserViewModel users = SimpleIoc.Default.GetInstance<GARDENOR.Shared.ViewModel.Group.GTLdapUserViewModel>();
            // Users are reset before reloading so users from the previously shown group do not
            // remain.
            users.Reset();
            Clear();
            var entrylist = DB.GTDataBase.GetInstance().GetLdapQueries(groupId);

            foreach (DB.DTO.GTLdapQueryDto querydto in entrylist)
            {
                Add(new GTLdapGroupQueryViewModel(querydto, groupId));
                users.LoadAllUsers(querydto.Query, groupId);
            }
            // A trailing empty DTO gives the UI one row for entering a new query.
            Add(new GTLdapGroupQueryViewModel(new DB.DTO.GTLdapQueryDto(), groupId));
        }

        public void OnRemoveComputerFromGroup(long id)
        {
            // First throws InvalidOperationException when no entry has that IntId; after deletion
            // the list is rebuilt for that entry's group.
            GTLdapGroupQueryViewModel ldapQueryViewModel = this.First(x => x.QueryDto.IntId == id);
            DB.GTDataBase.GetInstance().DeleteQueryString(ldapQueryViewModel.QueryDto);
            Fetch(ldapQueryViewModel.GroupId);
        }

        public static void SaveShadowUser(DB.DTO.GTSimpleGroupEntryDto ctx)
        {
            DB.GTDataBase.GetInstance().UpdateShadowUser(ctx);
        }

        public void Update(DB.DTO.GTLdapQueryDto entry, long groupId)
        {
            // Refetches the whole group with Fetch.
            Fetch(groupId);
        }

        #endregion
    }
}
