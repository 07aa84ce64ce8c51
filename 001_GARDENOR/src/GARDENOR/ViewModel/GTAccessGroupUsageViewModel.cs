/*
 * Lets the user choose the access group assigned to a group of a given type. FetchData fills the
 * list of choices and loads the current assignment. Each later change of AccessGroup is saved at
 * once, using the id and type remembered from the last FetchData.
 */
using GalaSoft.MvvmLight.Command;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.ViewModel;
using System.Collections.ObjectModel;
using DB = GARDENOR.Shared.DB;
using Shared.Messages;


namespace GARDENOR.ViewModel
{
    public class GTAccessGroupUsageViewModel : GTBindableBaseNoValidation
    {
        #region Private Fields

        private GARDENOR.Shared.DB.DTO.GTTblAccessGroupDto _accessGroup;

        private ObservableCollection<GARDENOR.Shared.DB.DTO.GTTblAccessGroupDto> _accessGroups;

        private long _id;

        private bool _isInit;

        private GTAccessGroupType _type;

        #endregion

        #region Public Properties

        public GTTblAccessGroupDto AccessGroup
        {
            get { return _accessGroup; }
            set { SetProperty(ref _accessGroup, value); }
        }

        public ObservableCollection<GTTblAccessGroupDto> AccessGroups
        {
            get { return _accessGroups; }
            set { SetProperty(ref _accessGroups, value); }
        }

        #endregion

        #region Public Constructors

        public GTAccessGroupUsageViewModel()
        {
            // The collection is created once; FetchData clears and refills this same instance
            // rather than replacing it.
            AccessGroups = new ObservableCollection<GTTblAccessGroupDto>();
        }

        #endregion

        #region Protected Methods

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // Saving is suppressed until FetchData finishes, so loading the current assignment
            // does not write it straight back.
            if (!_isInit || propertyName == "IsValid") return;
            if (propertyName == "AccessGroup")
                DB.GTDataBase.GetInstance().SaveAccessGroupForGroup(_id, AccessGroup, _type);
        }

        #endregion

        #region Public Methods

        public void FetchData(long id, GTAccessGroupType type)
        {
            _isInit = false;

            AccessGroups.Clear();
            // An entry with IntId -1 is always first, ahead of the groups read from the database.
            AccessGroups.Add(new GTTblAccessGroupDto { IntId = -1 });

            foreach (var item in DB.GTDataBase.GetInstance().GetAllAuthorizationGroupViewModel())
            {
                AccessGroups.Add(item);
            }

            // These are kept for ChangeSetting, which needs them for every later save.
            _id = id;
            _type = type;
            AccessGroup = DB.GTDataBase.GetInstance().GetAccessGroupForGroup(id, type);

            _isInit = true;
        }

        #endregion
    }
}
