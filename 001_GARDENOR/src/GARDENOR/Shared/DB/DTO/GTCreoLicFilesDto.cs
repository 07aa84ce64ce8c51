/*
 * Bindable entry whose property setters all go through the base type's SetProperty, and which also
 * acts as its own IEqualityComparer so collections can match entries by IntId alone. No other
 * field affects identity.
 */
using System.Collections.Generic;
using Shared.ViewModel;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTCreoLicFilesDto : GTBindableBaseNoValidation, IEqualityComparer<GTCreoLicFilesDto>
    {
        private string _comment;
        private string _displayName;
        private long _intId;
        private bool _locked;
        private string _psfKeyName;
        private int _sortPos;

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

        public string PsfKeyName
        {
            get => _psfKeyName;
            set => SetProperty(ref _psfKeyName, value);
        }

        public int SortPos
        {
            get => _sortPos;
            set => SetProperty(ref _sortPos, value);
        }

        #region IEqualityComparer
        /// <summary>
        /// Two entries match when their IntId values are equal, whatever their other fields hold;
        /// if either argument is null the result is false, even when both are null.
        /// </summary>
        public bool Equals(GTCreoLicFilesDto x,
            GTCreoLicFilesDto y)
        {
            if (x == null || y == null)
                return false;

            return x.IntId == y.IntId;
        }

        /// <summary>
        /// The hash is built only from IntId, in step with Equals, so entries with IntId 5 always
        /// land in the same bucket; obj must be non-null because IntId is read from it.
        /// </summary>
        public int GetHashCode(GTCreoLicFilesDto obj)
        {
            return -2551651 + obj.IntId.GetHashCode();
        }
        #endregion
    }
}
