/*
 * Edits synchronisation settings split over two records: the shared sync server record, loaded as
 * id 1, and the system environment record of the chosen id, where any other id counts as a
 * sub-group. FetchData copies both records into bindable properties and also loads the global
 * record's destination and interval, and ChangeSetting writes the properties back only after
 * Validate passes. With Active on, the global record needs a server name, a valid destination and
 * an interval while sub-groups may leave them empty, and an active server needs a URL. The indexer
 * reports a message per field.
 */
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.ViewModel;
using Microsoft.WindowsAPICodePack.Dialogs;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using System;
using System.Windows.Input;
using static GARDENOR.Shared.DB.GTDataBase;

namespace GARDENOR.ViewModel
{
    public class GTSyncServerViewModel : GTAbstractSyncServerViewModel
    {
        private GTYesNo _active;
        private GTYesNo _checksumCheck;
        private string _destination;
        private string _globalDestination;
        private string _globalInterval;
        private string _interval;
        /// <summary>
        /// True for every record other than id 1; such records leave RestBase as loaded when
        /// saving.
        /// </summary>
        private bool _isSubGroup;
        private string? _restUrl;
        private GTYesNo _sendResult;
        private GTYesNo _serverActive;
        private GTYesNo _startWithWindows;
        private string? _syncTime;
        private GTSyncCronType _syncType;
        private ICommand? _txTBoxButtonCmdWithParameter;
        private string? _txtComment;
        private string _txtServerName;
        private GTSyncType _type; 
        private string? _url;

        public GTYesNo Active
        {
            get => _active;
            set => SetProperty(ref _active, value);
        }

        public GTYesNo ChecksumCheck
        {
            get => _checksumCheck;
            set => SetProperty(ref _checksumCheck, value);
        }



        public string? Destination
        {
            get => _destination;
            set => SetProperty(ref _destination, value);
        }

        public override string Error
        {
            get { return string.Empty; }
        }

        public string GlobalDestination
        {
            get => _globalDestination;
            set => SetProperty(ref _globalDestination, value);
        }

        public string GlobalInterval
        {
            get => _globalInterval;
            set => SetProperty(ref _globalInterval, value);
        }

        public string Interval
        {
            get => _interval;
            set => SetProperty(ref _interval, value);
        }

        public bool IsSubGroup
        {
            get => _isSubGroup;
            set => SetProperty(ref _isSubGroup, value);
        }

        public override string this[string columnName]
        {
            get
            {
                // Interval is only checked while syncing is Active, and an empty value is only an
                // error on the global record.
                if (Active == GTYesNo.Yes)
                {
                    switch (columnName)
                    {
                        case "Interval":
                            if (Interval.IsEmpty() && TblSystemEnv.IntSystemEnvId == 1L)
                            {
                                return GTLangUtil.GetTranslation("Validation_Required");
                            }

                            if (Interval.IsEmpty()) break;
                            // int.Parse throws on text and on values beyond int range, both caught
                            // as not a number: "abc" and "99999999999" get that message, "-5" gets
                            // the not-positive one, and "0" passes.
                            try
                            {
                                var test = int.Parse(Interval);
                                if (test < 0) return GTLangUtil.GetTranslation("Validation_Not_positive_number");
                            }
                            catch
                            {
                                return GTLangUtil.GetTranslation("Validation_Not_a_number");
                            }

                            break;
                    }
                }

                // Server name and URL are only required on the global record, and only while the
                // server is active.
                if (ServerActive == GTYesNo.Yes)
                {
                    switch (columnName)
                    {
                        case "TxtServerName":
                            if (TxtServerName.IsEmpty() && TblSystemEnv.IntSystemEnvId == 1L)
                                return GTLangUtil.GetTranslation("Validation_Required");
                            break;
                        case "Url":
                            if (Url.IsEmpty() && TblSystemEnv.IntSystemEnvId == 1L) return GTLangUtil.GetTranslation("Validation_Required");
                            break;
                    }
                }

                return null;
            }
        }

        public string? RestUrl
        {
            get => _restUrl;
            set => SetProperty(ref _restUrl, value);
        }

        public GTYesNo SendResult
        {
            get => _sendResult;
            set => SetProperty(ref _sendResult, value);
        }

        public GTYesNo ServerActive
        {
            get => _serverActive;
            set => SetProperty(ref _serverActive, value);
        }

        public GTYesNo StartWithWindows
        {
            get => _startWithWindows;
            set => SetProperty(ref _startWithWindows, value);
        }

        public string? SyncTime
        {
            get => _syncTime;
            set => SetProperty(ref _syncTime, value);
        }

        public GTSyncCronType SyncType
        {
            get => _syncType;
            set => SetProperty(ref _syncType, value);
        }

        public ICommand? TextBoxButtonCmdWithParameter
        {
            get
            {
                // Created on first access and cached; only the string parameter "Dest" opens the
                // destination picker.
                return _txTBoxButtonCmdWithParameter ??=
                    new GTSimpleCommand
                    {
                        CanExecuteDelegate = x => true,
                        ExecuteDelegate = x =>
                        {
                            if (x is not string param) return;
                            if (param == "Dest") ChangeDestination();
                        }
                    };
            }
        }

        public String? TxtComment
        {
            get => _txtComment;
            set => SetProperty(ref _txtComment, value);
        }

        public String? TxtServerName
        {
            get => _txtServerName;
            set => SetProperty(ref _txtServerName, value);
        }

        public GTSyncType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public string? Url
        {
            get => _url;
            set => SetProperty(ref _url, value);
        }

        /// <summary>
        /// Nothing is written before FetchData sets IsInit, when the reported property is IsValid,
        /// or while Validate fails.
        /// </summary>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            if (!IsInit) return;
            if (propertyName == nameof(IsValid)) return;
            if (!Validate()) return;
            TblSyncServer.TxtServername = TxtServerName;
            TblSyncServer.TxtComment = TxtComment;
            TblSyncServer.TxtPath = Url;
            TblSyncServer.Active = ServerActive;
            TblSyncServer.SyncType = Type;
            if (!IsSubGroup) TblSyncServer.RestBase = RestUrl;
            TblSystemEnv.SyncDestination = Destination;
            TblSystemEnv.SyncActive = Active;
            TblSystemEnv.Autostart = StartWithWindows;
            // On the global record an empty or "0" interval is stored as "120", the same default
            // FetchData shows.
            TblSystemEnv.SyncInterval = TblSystemEnv.IntSystemEnvId == 1L && (Interval.IsEmpty() || Interval == "0")
                ? "120"
                : Interval;
            TblSyncServer.CheckSumValidate = ChecksumCheck;
            TblSystemEnv.SendResult = SendResult;
            TblSystemEnv.SyncCronType = SyncType;
            // SyncTime is split back into the two columns FetchData joined: "08:30" gives hour
            // "08" and minute "30", "8" gives an empty minute, a null time gives both empty, and
            // any part after a second colon is dropped.
            var time = (SyncTime ?? string.Empty).Split(':');
            TblSystemEnv.SyncHour = time[0];
            TblSystemEnv.SyncMinute = time.Length > 1 ? time[1] : string.Empty;
        }

        /// <summary>
        /// Shows a single-folder picker at rootDir and returns the chosen folder's name, or its
        /// full path when folderNameOnly is false; null when the dialog does not end with Ok.
        /// </summary>
        protected static string OpenFolderDialog(string rootDir, bool folderNameOnly = true)
        {
            var dlg = new CommonOpenFileDialog
            {
                InitialDirectory = rootDir,
                IsFolderPicker = true,
                Multiselect = false
            };

            return dlg.ShowDialog() == CommonFileDialogResult.Ok
                ? folderNameOnly ? System.IO.Path.GetFileName(dlg.FileName) : dlg.FileName
                : null;
        }

        public void FetchData(long id)
        {
            // Clearing IsInit first makes ChangeSetting return at once during the load; it is set
            // again only after all properties are filled.
            IsInit = false;
            IsSubGroup = id != 1L;
            // The sync server record is always id 1, whatever id is passed, so sub-groups edit the
            // same server.
            TblSyncServer = GTSyncServerUtil.GetSyncServer(1L);
            TblSystemEnv = GetInstance().GetSystemEnv(id);
            TxtServerName = TblSyncServer.TxtServername;
            TxtComment = TblSyncServer.TxtComment;
            Url = TblSyncServer.TxtPathDisplay;
            Active = TblSystemEnv.SyncActive;
            ChecksumCheck = TblSyncServer.CheckSumValidate;
            ServerActive = TblSyncServer.Active;
            Type = TblSyncServer.SyncType;
            RestUrl = TblSyncServer.RestBase;
            Destination = TblSystemEnv.SyncDestination;
            StartWithWindows = TblSystemEnv.Autostart;
            // The global record shows "120" in place of an empty or "0" interval; other records
            // show theirs unchanged.
            Interval = TblSystemEnv.IntSystemEnvId == 1L &&
                       (TblSystemEnv.SyncInterval.IsEmpty() || TblSystemEnv.SyncInterval == "0")
                ? "120"
                : TblSystemEnv.SyncInterval;
            // Joined as hour:minute, so two empty columns show ":"; ChangeSetting splits it again.
            SyncTime = TblSystemEnv.SyncHour + ":" + TblSystemEnv.SyncMinute;
            SyncType = TblSystemEnv.SyncCronType;
            SendResult = TblSystemEnv.SendResult;
            // Record 1 supplies the global destination and interval held beside this record's own
            // values.
            var global = GetInstance().GetSystemEnv(1);
            GlobalDestination = global.SyncDestination;
            GlobalInterval = global.SyncInterval;
            IsInit = true;
        }

        private void ChangeDestination()
        {
            // Starts in the user's profile folder and takes the full path; a cancelled dialog
            // leaves Destination unchanged.
            var d = OpenFolderDialog(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), false);
            if (d == null) return;
            Destination = d;
        }

        /// <summary>
        /// Sub-group rules: destination and interval may be empty, but when given the path must be
        /// valid and the interval a non-negative int.
        /// </summary>
        private void CheckGroupSettings()
        {
            if (!Destination.IsEmpty() && !Destination.IsValidPath()) IsValid = false;
            if (!Interval.IsEmpty()) CheckIsInt();
        }

        /// <summary>
        /// Fails for text, values beyond int range and negatives, the same cases the indexer
        /// reports.
        /// </summary>
        private void CheckIsInt()
        {
            try
            {
                var test = int.Parse(Interval);
                if (test < 0) IsValid = false;
            }
            catch
            {
                IsValid = false;
            }
        }

        /// <summary>
        /// Global-record rules: server name, a valid destination and an interval are required; an
        /// empty interval also fails the parse in CheckIsInt.
        /// </summary>
        private void CheckSystemEnvSetting()
        {
            if (TxtServerName.IsEmpty()) IsValid = false;
            if (!Destination.IsValidPath()) IsValid = false;
            if (Interval.IsEmpty()) IsValid = false;
            CheckIsInt();
        }

        /// <summary>
        /// IsValid is reset to true and each check may only clear it. An active server without a
        /// URL is invalid even when Active is off: the nested conditional sets IsValid false and
        /// returns it.
        /// </summary>
        private bool Validate()
        {
            IsValid = true;
            if (Active == GTYesNo.Yes)
            {
                if (TblSystemEnv.IntSystemEnvId == 1L) CheckSystemEnvSetting();
                else CheckGroupSettings();
            }

            return ServerActive != GTYesNo.Yes
                ? IsValid
                : Url.IsEmpty()
                    ? IsValid = false
                    : IsValid;
        }
    }
}
