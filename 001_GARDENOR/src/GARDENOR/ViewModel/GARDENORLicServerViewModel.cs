/*
 * Edits the license-server record of one system environment. FetchData loads the record from the
 * database, or builds a fresh one for that environment, and copies its fields into bindable
 * properties while IsInit is off. It then switches IsInit on, so later edits flow through
 * ChangeSetting into TblLicServer. A rule applies only while Active is true: MainServers must then
 * be non-empty, both for the UI error indexer and for Validate.
 */
using GARDENOR.Shared.DB.DTO;
using Shared.Extensions;
using Shared.i18n;
using DB = GARDENOR.Shared.DB;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GARDENORLicServerViewModel : GARDENOR.Shared.ViewModel.GTAbstractGardenorLicServerViewModel
    {
        #region Private Fields

        private bool _active;

        private string _comment;
        
        private long _id;
        

        private string _mainServers;
        
        private long _systemEnvId;

        #endregion

        #region Public Properties

        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        public override string Error => string.Empty;

        public long Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }

        /// <summary>
        /// Gives a translated "required" message only for MainServers, and only when the record is
        /// active and MainServers is empty. Every other column, and every column of an inactive
        /// record, returns null.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (!Active) return null;
                switch (columnName)
                {
                    case "MainServers":
                        if (MainServers.IsEmpty()) return GTLangUtil.GetTranslation("Validation_Required");
                        return null;
                    default: return null;
                }
            }
        }

        public string MainServers
        {
            get { return _mainServers; }
            set { SetProperty(ref _mainServers, value); }
        }

        public long SystemEnvId
        {
            get { return _systemEnvId; }
            set { SetProperty(ref _systemEnvId, value); }
        }

        #endregion

        #region Protected Methods

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // IsInit is false while FetchData copies values in, so loading never writes back into
            // the DTO.
            if (!IsInit) return;
            // Changes to IsValid itself are ignored, so only edits to the record's fields lead to
            // validation and write-back.
            if (propertyName == "IsValid")
                return;

            if (!Validate())
                return;

            // Only these three fields go back into the in-memory DTO; SystemEnvId and Id are not
            // copied, and nothing is saved to the database here.
            TblLicServer.Active = Active;
            TblLicServer.Comment = Comment;
            TblLicServer.MainServers = MainServers;
        }
        
        #endregion

        #region Public Methods

        public void FetchData(long id)
        {
            IsInit = false;
            // If no record exists, a new DTO is keyed with SystemEnvId = id, so id acts as the
            // system environment id. For example, FetchData(1) with no record yields Active false
            // and Id 0.
            TblLicServer = DB.GTDataBase.GetInstance().GetGardenorLicServer(id) ??
                              new GARDENORLicServerDto { SystemEnvId = id };
            Active = TblLicServer.Active;
            Comment = TblLicServer.Comment;
            MainServers = TblLicServer.MainServers;
            SystemEnvId = TblLicServer.SystemEnvId;
            Id = TblLicServer.Id;
            // Set last so the assignments above do not reach write-back.
            IsInit = true;
        }
        
        #endregion

        #region Private Methods

        private bool Validate()
        {
            // For example, Active true with an empty MainServers gives false, while Active false
            // gives true whatever MainServers holds.
            IsValid = true;
            if (!Active) return IsValid;
            if (MainServers.IsEmpty()) IsValid = false;
            return IsValid;
        }

        #endregion
    }
}
