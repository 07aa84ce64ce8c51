/*
 * Edits one network drive mapping of a system environment record, either the user drive or the
 * Stools configuration drive, as chosen by the isUserLw flag given to FetchData. FetchData copies
 * that column set of TblSystemEnv into bindable properties and also loads the global record's
 * values for the Global* properties. ChangeSetting reruns Validate and writes the properties back
 * to the same columns only when it passes. The indexer gives per-property messages, and subclasses
 * supply tooltips through SetTooltip.
 */
using System.Windows.Input;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Util;

namespace GARDENOR.ViewModel
{
    public abstract class GTAbstractNetworkViewModel<T> : GTAbstractSystemEnvViewModel<T> where T : GTAbstractToolTipViewModel
    {
        /// <summary>
        /// When No, the indexer and Validate accept every value.
        /// </summary>
        private GTYesNo _connect;
        private string _globalLw;
        private string _globalUserServer;
        /// <summary>
        /// Picks the User* columns when true and the Stools* columns when false, for loading and
        /// saving alike.
        /// </summary>
        private bool _isUserLw;
        private string _lw;
        private string? _pathLabel;
        private GTYesNo _reconnect;
        /// <summary>
        /// Only for Standard is the drive letter mandatory.
        /// </summary>
        private GTAccessGroupType _type;
        private string _userServer;

        public GTYesNo Connect
        {
            get => _connect;
            set => SetProperty(ref _connect, value);
        }

        public override string Error
        {
            get { return string.Empty; }
        }

        public string GlobalLw
        {
            get => _globalLw;
            set => SetProperty(ref _globalLw, value);
        }

        public string GlobalUserServer
        {
            get => _globalUserServer;
            set => SetProperty(ref _globalUserServer, value);
        }

        /// <summary>
        /// Returns a translated message for the named property, or null when it is valid; names
        /// other than Lw and UserServer always get null.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                if (Connect == GTYesNo.No) return null;
                switch (columnName)
                {
                    case "Lw":
                        if (Lw.IsEmpty() && _type == GTAccessGroupType.Standard)
                            return GTLangUtil.GetTranslation("Validation_Required");
                        // Two characters, a letter then a colon: "Z:" passes, while "Z", "Z:\" and
                        // "1:" each get the drive-letter message.
                        if (Lw != null && Lw.Length != 2) return GTLangUtil.GetTranslation("Validation_No_Driveletter");
                        if (Lw != null && (!char.IsLetter(Lw[0]) || Lw[1] != ':'))
                            return GTLangUtil.GetTranslation("Validation_No_Driveletter");
                        break;
                    case "UserServer":
                        // The UNC message appears for both kinds, matching Validate, which
                        // rejects a non-UNC server for both kinds.
                        if (!UserServer.IsEmpty() && !UserServer.IsUncDrive())
                            return GTLangUtil.GetTranslation("Validation_No_Valid_UNC");
                        break;
                }

                return null;
            }
        }

        public string Lw
        {
            get => _lw;
            set => SetProperty(ref _lw, value);
        }

        public string? PathLabel
        {
            get => _pathLabel;
            set => SetProperty(ref _pathLabel, value);
        }

        public GTYesNo Reconnect
        {
            get => _reconnect;
            set => SetProperty(ref _reconnect, value);
        }

        public ICommand TextBoxButtonCmdWithParameter
        {
            get
            {
                // Created on first access and cached, so every later access returns the same
                // command; only the string parameter "Unc" does anything.
                return TxTBoxButtonCmdWithParameter ??=
                    new GTSimpleCommand
                    {
                        CanExecuteDelegate = x => true,
                        ExecuteDelegate = x =>
                        {
                            if (x is not string param) return;
                            if (param == "Unc") ChangeUncFolder();
                        }
                    };
            }
        }

        public string UserServer
        {
            get => _userServer;
            set => SetProperty(ref _userServer, value);
        }

        /// <summary>
        /// Nothing is written before FetchData sets IsInit or while Validate fails, so TblSystemEnv
        /// keeps its last valid values.
        /// </summary>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            if (!IsInit) return;
            // Validate assigns IsValid itself; skipping that name keeps that assignment from
            // starting another round of validation and saving.
            if (propertyName == nameof(IsValid)) return;
            if (!Validate()) return;
            if (_isUserLw) ChangeUserSettings();
            else ChangeStoolsSettings();
        }

        /// <summary>
        /// The base FetchData(id, type) runs before any column is read, and IsInit becomes true
        /// only after every property is filled.
        /// </summary>
        public void FetchData(long id, bool isUserLw, GTAccessGroupType type)
        {
            FetchData(id, type);
            _type = type;
            SetTooltip(id);
            _isUserLw = isUserLw;
            // Record 1 is the global environment; its values only feed GlobalLw and
            // GlobalUserServer and are never written back here.
            var global = GTDataBase.GetInstance().GetSystemEnv(1);
            if (!isUserLw)
            {
                Lw = TblSystemEnv.StoolsCfgLw;
                UserServer = TblSystemEnv.StoolsLwPath;
                Connect = TblSystemEnv.StoolsLwMapping;
                Reconnect = TblSystemEnv.PersistentStoolsLws;
                GlobalLw = global.StoolsCfgLw;
                GlobalUserServer = global.StoolsLwPath;
            }
            else
            {
                Lw = TblSystemEnv.UserLw;
                Connect = TblSystemEnv.UserLwMapping;
                Reconnect = TblSystemEnv.PersistentUserLws;
                UserServer = TblSystemEnv.UserServer;
                GlobalLw = global.UserLw;
                GlobalUserServer = global.UserServer;
            }

            InitToolTips(id == 1L);
            IsInit = true;
        }

        /// <summary>
        /// Writes back the four Stools columns that FetchData reads when _isUserLw is false;
        /// ChangeUserSettings does the same for the User columns.
        /// </summary>
        private void ChangeStoolsSettings()
        {
            TblSystemEnv.StoolsCfgLw = _lw;
            TblSystemEnv.StoolsLwMapping = _connect;
            TblSystemEnv.PersistentStoolsLws = _reconnect;
            TblSystemEnv.StoolsLwPath = UserServer;
        }

        /// <summary>
        /// Starts the picker in the projects folder; a null result leaves UserServer unchanged.
        /// </summary>
        private void ChangeUncFolder()
        {
            var d = GTGenericProjectAdminViewModel.OpenFolderDialog(GTAppUtil.GetProjectsFolder(), false);
            if (d == null) return;
            UserServer = d;
        }

        private void ChangeUserSettings()
        {
            TblSystemEnv.UserLw = _lw;
            TblSystemEnv.UserLwMapping = _connect;
            TblSystemEnv.PersistentUserLws = _reconnect;
            TblSystemEnv.UserServer = UserServer;
        }

        protected abstract void SetTooltip(long id);

        /// <summary>
        /// With Connect No everything passes. A Standard group needs a letter like "D:", other
        /// kinds may leave it empty but not malformed, and a non-empty UserServer must be a UNC
        /// path for every kind.
        /// </summary>
        private bool Validate()
        {
            IsValid = true;
            if (Connect == GTYesNo.No) return IsValid;
            if (_type == GTAccessGroupType.Standard)
            {
                if (Lw.IsEmpty() || Lw.Length != 2 || !char.IsLetter(Lw[0]) || Lw[1] != ':')
                    IsValid = false;
            }
            else if (!Lw.IsEmpty())
            {
                if (Lw.Length != 2 || !char.IsLetter(Lw[0]) || Lw[1] != ':') IsValid = false;
            }


            if (!UserServer.IsEmpty() && !UserServer.IsUncDrive()) IsValid = false;

            return IsValid;
        }
    }
}
