/*
 * Bindable access group that writes accepted changes to the database with UpdateAccessGroup. It
 * compares equal to any other access group with the same IntId.
 */
using Shared.Extensions;
using Shared.ViewModel;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblAccessGroupDto : GTBindableBaseNoValidation
    {
        private bool _blnLocked;
        private long _intId;
        private string _txtComment;
        private string _txtGroupName;

        public bool BlnLocked
        {
            get => _blnLocked;
            set => SetProperty(ref _blnLocked, value);
        }

        public long IntId
        {
            get => _intId;
            set => SetProperty(ref _intId, value);
        }

        public string TxtComment
        {
            get => _txtComment;
            set => SetProperty(ref _txtComment, value);
        }

        public string TxtGroupName
        {
            get => _txtGroupName;
            set => SetProperty(ref _txtGroupName, value);
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // No write happens while the group has no name, or when the old value was null or
            // parsed as the number 0, for example IntId going from 0 to 7. A non-numeric old
            // value, such as a previous name, counts as set, so renames are saved.
            if (TxtGroupName.IsEmpty() || SetFromEmpty(oldValue)) return;
            GTDataBase.GetInstance().UpdateAccessGroup(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (ReferenceEquals(this, obj)) return true;

            return obj is GTTblAccessGroupDto model && model.IntId == IntId;
        }

        private static bool SetFromEmpty<O>(O oldValue)
        {
            if (oldValue == null) return true;
            try
            {
                var value = long.Parse(oldValue.ToString());

                return value == 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
