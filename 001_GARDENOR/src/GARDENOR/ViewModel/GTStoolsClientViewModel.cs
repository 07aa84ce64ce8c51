/*
 * Edits the client settings of one system-environment row, either the global row with id 1 or
 * another row for an access group. FetchData loads the row's values from TblSystemEnv into
 * bindable properties and then sets IsInit. From then on, each call of ChangeSetting validates and
 * copies every field back into TblSystemEnv. The indexer gives per-field error messages for the
 * project count and the FlexNet timeout. Validate applies these checks only to the global row and
 * decides whether the copy-back happens. LicenseAutoCheckin is clamped in its setter, and the
 * text-box button command opens a folder picker for the desktop-link path.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Api.Enums.SUT;
using MahApps.Metro.IconPacks;
using Microsoft.WindowsAPICodePack.Dialogs;
using NLog;
using Shared.Extensions;
using Shared.i18n;
using GARDENOR.Shared;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using GalaSoft.MvvmLight.Threading;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;

namespace GARDENOR.ViewModel {
    public class GTStoolsClientViewModel : GTAbstractSystemEnvViewModel<GTStoolsClientToolTipViewModel> {
        private GTYesNo _calcLicExtensions;

        private GTYesNo _createDesktopLink;

        private bool _deleteFromClient;

        private string _desktopLinkArguments;

        private string _desktopLinkDisplayName;

        private string _desktopLinkExecutionPath;

        private GTYesNo _displayCreoSel;

        private GTDisplayProjects _displayInvalidProjects;

        private GTYesNo _displayLangSel;

        private GTYesNo _filterCreoLang;

        private GTYesNo _getLicExtensions;

        private GTYesNo _getUsedBy;

        private GTTblSystemEnvDto _globalValues;

        private string _helpUrl;

        /// <summary>
        /// Row id given to FetchData; the value 1 marks the global row, which changes both
        /// validation and tooltips.
        /// </summary>
        private long _id;

        private int? _itemsPerPage;

        private int? _licenseAutoCheckin;

        private GTYesNo _logNoProjectPermissions;

        private string _numberDisplayProjects;

        private GTYesNo _paaDisableSupport;

        private int? _rowsCount;

        private GTYesNo _sendErrorResult;

        private GTYesNo _showLics;

        private GTYesNo _sutDupGroup;

        private string _timeoutFlexNetServer;

        public GTYesNo CalcLicExtensions {
            get => _calcLicExtensions;
            set => SetProperty(ref _calcLicExtensions, value);
        }

        public GTYesNo CreateDesktopLink {
            get => _createDesktopLink;
            set => SetProperty(ref _createDesktopLink, value);
        }

        public bool DeleteFromClient {
            get => _deleteFromClient;
            set => SetProperty(ref _deleteFromClient, value);
        }

        public string DesktopLinkArguments {
            get => _desktopLinkArguments;
            set => SetProperty(ref _desktopLinkArguments, value);
        }

        public string DesktopLinkDisplayName {
            get => _desktopLinkDisplayName;
            set => SetProperty(ref _desktopLinkDisplayName, value);
        }

        public string DesktopLinkExecutionPath {
            get => _desktopLinkExecutionPath;
            set => SetProperty(ref _desktopLinkExecutionPath, value);
        }

        public GTYesNo DisplayCreoSel {
            get => _displayCreoSel;
            set => SetProperty(ref _displayCreoSel, value);
        }

        public GTDisplayProjects DisplayInvalidProjects {
            get => _displayInvalidProjects;
            set => SetProperty(ref _displayInvalidProjects, value);
        }

        public GTYesNo DisplayLangSel {
            get => _displayLangSel;
            set => SetProperty(ref _displayLangSel, value);
        }

        /// <summary>
        /// No object-level error is reported; errors come only from the per-column indexer.
        /// </summary>
        public override string Error => string.Empty;

        public GTYesNo FilterCreoLang {
            get => _filterCreoLang;
            set => SetProperty(ref _filterCreoLang, value);
        }

        public GTYesNo GetLicExtensions {
            get => _getLicExtensions;
            set => SetProperty(ref _getLicExtensions, value);
        }

        public GTYesNo GetUsedBy {
            get => _getUsedBy;
            set => SetProperty(ref _getUsedBy, value);
        }

        public GTTblSystemEnvDto GlobalValues {
            get => _globalValues;
            set => SetProperty(ref _globalValues, value);
        }

        public string HelpUrl {
            get => _helpUrl;
            set => SetProperty(ref _helpUrl, value);
        }

        /// <summary>
        /// Null means no error. For example, "abc" or null in NumberDisplayProjects makes int.Parse
        /// throw and gives the not-a-number message; "150" gives the range message; "40" passes.
        /// The project count is checked here on every row.
        /// </summary>
        public override string this[string columnName] {
            get {
                switch (columnName) {
                    case "NumberDisplayProjects":
                        try {
                            int num = int.Parse(NumberDisplayProjects);
                            if (num < 0 || num > 100) {
                                return GTLangUtil.GetTranslation("Validation_Area_0_To_99");
                            }
                        } catch {
                            return GTLangUtil.GetTranslation("Validation_Not_a_number");
                        }
                        break;
                    case "TimeoutFlexNetServer":
                        try {
                            // On any row other than the global one, an empty timeout is accepted.
                            // On the global row, an empty value reaches int.Parse, throws and is
                            // reported as not a number.
                            if (_id != 1 && TimeoutFlexNetServer.IsEmpty()) {
                                return null;
                            }

                            // For example, "-5" gives the not-positive message, while "0" passes.
                            if (int.Parse(TimeoutFlexNetServer) < 0) {
                                return GTLangUtil.GetTranslation("Validation_Not_positive_number");
                            }
                        } catch {
                            return GTLangUtil.GetTranslation("Validation_Not_a_number");
                        }
                        break;
                }
                return null;
            }
        }

        public int? ItemsPerPage {
            get => _itemsPerPage;
            set => SetProperty(ref _itemsPerPage, value);
        }

        public int? LicenseAutoCheckin {
            get => _licenseAutoCheckin;
            set {
                // Null stays null; other values are clamped to 3 through 10 before SetProperty, so
                // the stored value is the clamped one. For example, 1 becomes 3, 25 becomes 10 and
                // 7 stays 7.
                if (value != null) {
                    if (value < 3) {
                        value = 3;
                    }

                    if (value > 10) {
                        value = 10;
                    }
                }

                SetProperty(ref _licenseAutoCheckin, value);
            }
        }

        public GTYesNo LogNoProjectPermissions {
            get => _logNoProjectPermissions;
            set => SetProperty(ref _logNoProjectPermissions, value);
        }

        /// <summary>
        /// Choices offered for RowsCount, including null; FetchData falls back to 4 when the row
        /// has no value.
        /// </summary>
        public List<int?> RowList { get; } = new List<int?> { null, 0, 2, 4, 6, 8, 10 };
        public string NumberDisplayProjects {
            get => _numberDisplayProjects;
            set => SetProperty(ref _numberDisplayProjects, value);
        }

        public GTYesNo PaaDisableSupport {
            get => _paaDisableSupport;
            set => SetProperty(ref _paaDisableSupport, value);
        }

        public int? RowsCount {
            get => _rowsCount;
            set => SetProperty(ref _rowsCount, value);
        }

        public GTYesNo SendErrorResult {
            get => _sendErrorResult;
            set => SetProperty(ref _sendErrorResult, value);
        }

        public GTYesNo ShowLics {
            get => _showLics;
            set => SetProperty(ref _showLics, value);
        }

        public GTYesNo SutDupGroup {
            get => _sutDupGroup;
            set => SetProperty(ref _sutDupGroup, value);
        }

        /// <summary>
        /// Created once and cached in the base field. The parameter names the property whose button
        /// was pressed; only "DesktopLinkExecutionPath" has an action, and non-string parameters
        /// are ignored.
        /// </summary>
        public ICommand TextBoxButtonCmdWithParameter =>
            TxTBoxButtonCmdWithParameter ?? (TxTBoxButtonCmdWithParameter = new GTSimpleCommand {
                CanExecuteDelegate = x => true,
                ExecuteDelegate = x => {
                    if (!(x is string s)) {
                        return;
                    }

                    if (s == "DesktopLinkExecutionPath") {
                        ChangeExecutionPath();
                    }
                }
            });

        public string TimeoutFlexNetServer {
            get => _timeoutFlexNetServer;
            set => SetProperty(ref _timeoutFlexNetServer, value);
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue) {
            // While FetchData is still loading, IsInit is false, so setting the properties does
            // not write them back.
            if (!IsInit) {
                return;
            }

            // IsValid is set by Validate itself, so changes to IsValid are not copied back.
            if (propertyName == "IsValid") {
                return;
            }

            // When validation fails, nothing is copied, and TblSystemEnv keeps the last values
            // that passed.
            if (!Validate()) {
                return;
            }

            // Every field is copied on each change, not only the one named by propertyName.
            TblSystemEnv.NumberDisplayProjects = _numberDisplayProjects;
            TblSystemEnv.ShowLics = _showLics;
            TblSystemEnv.SutDupGroup = _sutDupGroup;
            TblSystemEnv.GetLicExtensions = _getLicExtensions;
            // The view model's CalcLicExtensions is stored in the row's CalLicExtensions.
            TblSystemEnv.CalLicExtensions = _calcLicExtensions;
            TblSystemEnv.GetUsedBy = _getUsedBy;
            TblSystemEnv.DisplayInvalidProjects = _displayInvalidProjects;
            TblSystemEnv.TimeoutFlexserver = _timeoutFlexNetServer;
            TblSystemEnv.PaaDisableSupport = _paaDisableSupport;
            TblSystemEnv.DisplayLangSel = _displayLangSel;
            TblSystemEnv.DisplayCreoSel = _displayCreoSel;
            TblSystemEnv.SendErrorResult = SendErrorResult;
            TblSystemEnv.LogNoProjectPermissions = LogNoProjectPermissions;
            TblSystemEnv.DeleteFromClient = DeleteFromClient;
            TblSystemEnv.CreateDesktopLink = CreateDesktopLink;
            TblSystemEnv.DesktopLinkArguments = DesktopLinkArguments;
            TblSystemEnv.DesktopLinkExecutionPath = DesktopLinkExecutionPath;
            TblSystemEnv.DesktopLinkDisplayName = DesktopLinkDisplayName;
            TblSystemEnv.ItemsPerPage = ItemsPerPage;
            TblSystemEnv.HelpUrl = HelpUrl;
            TblSystemEnv.RowsCount = RowsCount;
            TblSystemEnv.FilterCreoLang = FilterCreoLang;
            TblSystemEnv.LicenseAutoCheckin = LicenseAutoCheckin;
        }

        public override void FetchData(long id, GTAccessGroupType type) {
            // The base call loads TblSystemEnv for the given id and type; every read below depends
            // on it.
            base.FetchData(id, type);
            NumberDisplayProjects = TblSystemEnv.NumberDisplayProjects;
            ShowLics = TblSystemEnv.ShowLics;
            SutDupGroup = TblSystemEnv.SutDupGroup;
            GetLicExtensions = TblSystemEnv.GetLicExtensions;
            CalcLicExtensions = TblSystemEnv.CalLicExtensions;
            GetUsedBy = TblSystemEnv.GetUsedBy;
            DisplayInvalidProjects = TblSystemEnv.DisplayInvalidProjects;
            TimeoutFlexNetServer = TblSystemEnv.TimeoutFlexserver;
            PaaDisableSupport = TblSystemEnv.PaaDisableSupport;
            DisplayLangSel = TblSystemEnv.DisplayLangSel;
            DisplayCreoSel = TblSystemEnv.DisplayCreoSel;
            SendErrorResult = TblSystemEnv.SendErrorResult;
            LogNoProjectPermissions = TblSystemEnv.LogNoProjectPermissions;
            LogNoProjectPermissions = TblSystemEnv.LogNoProjectPermissions;
            DeleteFromClient = TblSystemEnv.DeleteFromClient;
            CreateDesktopLink = TblSystemEnv.CreateDesktopLink;
            DesktopLinkArguments = TblSystemEnv.DesktopLinkArguments;
            DesktopLinkExecutionPath = TblSystemEnv.DesktopLinkExecutionPath;
            DesktopLinkDisplayName = TblSystemEnv.DesktopLinkDisplayName;
            ItemsPerPage = TblSystemEnv.ItemsPerPage;
            // A row without a stored row count shows 4.
            RowsCount = TblSystemEnv.RowsCount ?? 4;
            HelpUrl = TblSystemEnv.HelpUrl;
            FilterCreoLang = TblSystemEnv.FilterCreoLang;
            LicenseAutoCheckin = TblSystemEnv.LicenseAutoCheckin;
            // _id is set only after the properties are loaded, and before the tooltips that depend
            // on it are set up.
            _id = id;
            // The global row (id 1) is loaded whatever id was asked for, so a group row can also
            // reach the global settings.
            GlobalValues = GTDataBase.GetInstance().GetSystemEnv(1);
            InitToolTips(id == 1);
            // IsInit is set last, after every field has been loaded.
            IsInit = true;
        }

        private void ChangeExecutionPath() {
            // A null result leaves the current path unchanged.
            string text = GTGenericProjectAdminViewModel.OpenFolderDialog(string.Empty, false);
            if (text == null) {
                return;
            }

            DesktopLinkExecutionPath = text;
        }

        /// <summary>
        /// Only the global row requires a numeric project count from 0 to 100 and a numeric,
        /// non-negative timeout. For group rows it
        /// always reports valid, so their fields are copied unchecked.
        /// </summary>
        private bool Validate() {
            // IsValid is reset on each call, so an earlier failure does not stick once the input
            // is fixed.
            IsValid = true;
            if (_id != 1) {
                return IsValid;
            }

            try {
                int num = int.Parse(NumberDisplayProjects);
                if (num < 0 || num > 100) {
                    IsValid = false;
                }
            } catch {
                IsValid = false;
            }

            // The indexer's timeout check is reused here; since _id is 1 at this point, an empty
            // timeout counts as invalid.
            if (this["TimeoutFlexNetServer"] != null) {
                IsValid = false;
            }

            return IsValid;
        }
    }
}
