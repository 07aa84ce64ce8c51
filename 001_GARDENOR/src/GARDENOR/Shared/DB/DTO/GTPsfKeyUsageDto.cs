/*
 * Bindable record that links a UserId to a KeyId and pushes changes of its Active flag straight to
 * the database. When Active changes, ChangeSetting uses Type to choose the project or the group
 * path and then adds or removes the entry through the GTDataBase singleton. Identity rests on
 * KeyId alone in both Equals overloads and in GetHashCode.
 */
using System;
using Shared.DB.Enums;
using Shared.Extensions;
using Shared.ViewModel;

namespace GARDENOR.Shared.DB.DTO
{
    public sealed class GTPsfKeyUsageDto : GTBindableBaseNoValidation, IEquatable<GTPsfKeyUsageDto>
    {
        private bool _active;
        private string _comment;
        private string _displayName;
        private string _psfKey;
        private int _sortPos;

        public bool Active
        {
            get => _active;
            set { SetProperty(ref _active, value); }
        }

        public string Comment
        {
            get => _comment;
            set { SetProperty(ref _comment, value); }
        }

        public string DisplayName
        {
            get => _displayName;
            set { SetProperty(ref _displayName, value); }
        }

        public long KeyId { get; }

        public string PsfKey
        {
            get => _psfKey;
            set
            {
                SetProperty(ref _psfKey, value);
            }
        }

        public int SortPos
        {
            get => _sortPos;
            set { SetProperty(ref _sortPos, value); }
        }

        public GTAccessGroupType Type { get; }

        /// <summary>
        /// With display name "A" and comment "B" this yields "A - B"; when _comment.IsEmpty()
        /// holds, only "A" is returned.
        /// </summary>
        public string UserDisplayName => 
            _comment.IsEmpty() ? 
                _displayName : 
                $"{_displayName} - {_comment}";

        public long UserId { get; }

        /// <summary>
        /// _active is written to the field directly, so building an instance never calls
        /// SetProperty for Active and triggers no database add or remove. PsfKey and SortPos do go
        /// through their setters, but ChangeSetting ignores those property names.
        /// </summary>
        public GTPsfKeyUsageDto(long userId, long keyId, string displayName, string comment, string psfKey,
            int sortPos, bool active, GTAccessGroupType type)
        {
            UserId = userId;
            KeyId = keyId;

            _displayName = displayName;
            _comment = comment;
            PsfKey = psfKey;
            _active = active;

            Type = type;
            SortPos = sortPos;
        }

        /// <summary>
        /// Two usages with the same KeyId are equal even when their UserId, Type or Active values
        /// differ.
        /// </summary>
        public bool Equals(GTPsfKeyUsageDto other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return KeyId == other.KeyId;
        }

        /// <summary>
        /// Only Active is handled. A Project type takes the project path, and every other type
        /// falls through to the group path.
        /// </summary>
        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            if (!string.Equals(propertyName, nameof(Active)))
                return;

            if (Type == GTAccessGroupType.Project)
                AddToProject();
            else
                AddToGroup();
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            return obj.GetType() == GetType() && Equals((GTPsfKeyUsageDto)obj);
        }

        public override int GetHashCode()
        {
            return -868091319 + KeyId.GetHashCode();
        }

        /// <summary>
        /// True adds the entry to the group and false removes it; AddToProject follows the same
        /// pattern for projects.
        /// </summary>
        private void AddToGroup()
        {
            if (Active)
                GTDataBase.GetInstance().AddPsfToGroup(this);
            else
                GTDataBase.GetInstance().RemovePsfFromGroup(this);
        }

        private void AddToProject()
        {
            if (Active)
                GTDataBase.GetInstance().AddPsfToProject(this);
            else
                GTDataBase.GetInstance().RemovePsfFromProject(this);
        }
    }
}
