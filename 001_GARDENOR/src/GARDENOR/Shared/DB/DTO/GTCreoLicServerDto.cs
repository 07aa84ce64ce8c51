/*
 * Bindable entry holding a server string, two behavior enums, a display name, a comment, a lock
 * flag and a sort position, with every setter routed through the base type's SetProperty. The
 * class also serves as its own IEqualityComparer, so lists and sets of these entries can be
 * matched by IntId without regard to their other values.
 */
using System.Collections.Generic;
using Api.Enums.SUT;
using Shared.ViewModel;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTCreoLicServerDto : GTBindableBaseNoValidation, IEqualityComparer<GTCreoLicServerDto>
    {
        private GTPtcBackupLicServerBehavior _backupBehavior;
        private GTPtcLicServerBehavior _behavior;
        private string _comment;
        private string _creoLicServer;
        private string _displayName;
        private long _intId;
        private bool _locked;
        private int _sortPos;

        public GTPtcBackupLicServerBehavior BackupBehavior
        {
            get => _backupBehavior;
            set => SetProperty(ref _backupBehavior, value);
        }

        public GTPtcLicServerBehavior Behavior
        {
            get => _behavior;
            set => SetProperty(ref _behavior, value);
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        /// <summary>
        /// The server string is stored exactly as given; nothing here parses or checks it.
        /// </summary>
        public string CreoLicServer
        {
            get => _creoLicServer;
            set => SetProperty(ref _creoLicServer, value);
        }

        public string DisplayName
        {
            get => _displayName;
            set => SetProperty(ref _displayName, value);
        }

        public long IntId
        {
            get => _intId;
            set => SetProperty(ref _intId, value);
        }

        public bool Locked
        {
            get => _locked;
            set => SetProperty(ref _locked, value);
        }

        public int SortPos
        {
            get => _sortPos;
            set => SetProperty(ref _sortPos, value);
        }

        #region IEqualityComparer
        /// <summary>
        /// Only IntId decides equality, so two entries with IntId 7 match even if their names
        /// differ; a null on either side gives false, including when both sides are null.
        /// </summary>
        public bool Equals(GTCreoLicServerDto x,
            GTCreoLicServerDto y)
        {
            if (x == null || y == null)
                return false;

            return x.IntId == y.IntId;
        }

        /// <summary>
        /// Uses IntId alone, in step with Equals; passing null throws, since obj.IntId is read.
        /// </summary>
        public int GetHashCode(GTCreoLicServerDto obj)
        {
            return -2551651 + obj.IntId.GetHashCode();
        }
        #endregion
    }
}
