/*
 * Bindable project row for lists. It holds the name, comment, lock and group-control flags, the
 * group it belongs to, its project type and a selection flag, with no persistence of its own.
 */
using Shared.ViewModel;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB.DTO
{
    public class GTSimpleProjectDto : GTBindableBaseNoValidation
    {
        private string _comment;
        private bool _groupControl;
        private long _groupId;
        private string _groupName;
        private long _id;
        private bool _isSelected;
        private bool _locked;
        private string _name;
        private GARDENOR.Shared.DApp.Generic.GTProjectType _projectType;
        private string _tag;

        public GTSimpleProjectDto(string name, string comment, bool blnLocked, bool blnUsegroups,
            GARDENOR.Shared.DApp.Generic.GTProjectType projectType, long id, long groupId, string groupName)
        {
            Name = name;
            Comment = comment;
            Locked = blnLocked;
            Id = id;
            GroupId = groupId;
            GroupName = groupName;
            GroupControl = blnUsegroups;
            ProjectType = projectType;
            // Tag joins the id and the integer project type, read from the backing fields just
            // assigned, so id 42 with type value 3 gives "42:3". It is built only here, so later
            // changes to Id or ProjectType leave Tag unchanged unless Tag is set too.
            Tag = _id.ToString() + ":" + ((int) _projectType).ToString();
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public bool GroupControl
        {
            get => _groupControl;
            set => SetProperty(ref _groupControl, value);
        }

        public long GroupId
        {
            get => _groupId;
            set => SetProperty(ref _groupId, value);
        }

        public string GroupName
        {
            get => _groupName;
            set => SetProperty(ref _groupName, value);
        }

        public long Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public bool Locked
        {
            get => _locked;
            set => SetProperty(ref _locked, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public GARDENOR.Shared.DApp.Generic.GTProjectType ProjectType
        {
            get => _projectType;
            set => SetProperty(ref _projectType, value);
        }

        public string Tag
        {
            get => _tag;
            set => SetProperty(ref _tag, value);
        }
    }
}
