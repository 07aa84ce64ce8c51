/*
 * Editable group row (user, computer, project or unit) that saves itself. Save loads the stored
 * group by Id, copies the edited fields onto it, saves it and broadcasts
 * GTConfigGroupChangedMessage. Save is reached from ChangeSetting and, for objects built with the
 * parameterless constructor, through the PropertyChanged subscription. The _doNotSave flag
 * suppresses saving while a constructor, Copy or OnDelete fills the fields, so bulk assignments
 * never write half-filled rows. OnDelete removes the stored group for the current Type and then
 * resets the fields.
 */
using System.ComponentModel;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.ViewModel;
using GARDENOR.ViewModel;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTSimpleGroupDto : GTBindableBaseNoValidation
    {
        private string _comment;
        private bool _doNotSave;
        private long _id;
        private bool _locked;
        private string _name;
        private long? _systemEnvId;
        private GTGroupType _type;
        private string _unitTyp;

        /// <summary>
        /// The flag is raised before SetToDefault and before subscribing, so the defaults are not
        /// saved. Only this constructor subscribes Save to PropertyChanged.
        /// </summary>
        public GTSimpleGroupDto()
        {
            _doNotSave = true;
            SetToDefault();
            PropertyChanged += Save;
            _doNotSave = false;
        }

        /// <summary>
        /// Converts the stored GTYesNo lock to a bool and falls back to system environment 1 when
        /// none is given. All assignments run with saving suppressed.
        /// </summary>
        public GTSimpleGroupDto(string txtUsergroupname, string txtComment, GTYesNo blnLocked, long? intSystemenvid,
            long intUsergroupid, GTGroupType type, string unitTyp)
        {
            _doNotSave = true;
            Name = txtUsergroupname;
            Comment = txtComment;
            Locked = blnLocked == GTYesNo.Yes;
            SystemEnvId = intSystemenvid ?? 1;
            Id = intUsergroupid;
            Type = type;
            UnitTyp = unitTyp;
            _doNotSave = false;
        }

        ~GTSimpleGroupDto()
        {
            PropertyChanged -= Save;
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        public long Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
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

        public long SystemEnvId
        {
            // A null backing value reads as environment 1, matching the fallbacks in the
            // constructor and SetToDefault.
            get => _systemEnvId ?? 1;
            set => SetProperty(ref _systemEnvId, value);
        }

        public GTGroupType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public string UnitTyp
        {
            get => _unitTyp;
            set => SetProperty(ref _unitTyp, value);
        }

        protected override void ChangeSetting<O>(string propertyName, O oldValue)
        {
            // Any reported change triggers a full Save of all fields, whichever property changed.
            Save(null, null);
        }

        /// <summary>
        /// With a null source the row is reset to defaults but given the requested type t.
        /// Otherwise every field, including Id and Type, is copied, so later edits save to the
        /// source's stored group. Saving is suppressed throughout, so copying never writes.
        /// </summary>
        public void Copy(GTSimpleGroupDto g, GTGroupType t)
        {
            _doNotSave = true;

            if (g == null)
            {
                SetToDefault();
                Type = t;
            }
            else
            {
                Name = g.Name;
                Comment = g.Comment;
                Locked = g.Locked;
                SystemEnvId = g.SystemEnvId;
                Id = g.Id;
                Type = g.Type;
                UnitTyp = g.UnitTyp;
            }

            _doNotSave = false;
        }

        internal void OnDelete()
        {
            // If saving is already suppressed, nothing is deleted but the fields are still reset.
            // Ldap groups delete nothing yet are reset. A type without a case, such as Unit,
            // returns early with the fields untouched. The reset runs with the flag raised, so the
            // defaults are not saved.
            if (!_doNotSave)
            {
                _doNotSave = true;
                switch (Type)
                {
                    case GTGroupType.User:
                        GTDataBase.GetInstance().DeleteUserGroup(Id);
                        break;

                    case GTGroupType.Computer:
                        GTDataBase.GetInstance().DeleteComputerGroup(Id);
                        break;

                    case GTGroupType.Ldap:
                        break;

                    case GTGroupType.Project:
                        GTDataBase.GetInstance().DeleteProjectGroup(Id);
                        break;
                    default:
                        _doNotSave = false;
                        return;
                }
            }

            SetToDefault();
            _doNotSave = false;
        }

        private void Save(object sender, PropertyChangedEventArgs e)
        {
            // Each branch starts from the stored record, so columns not set here keep their
            // values. User and computer groups also take SystemEnvId; project and unit groups do
            // not, and only unit groups take UnitTyp. Project saves also make
            // GTComputerUserGroupViewModel reload its project groups. Types without a branch write
            // nothing, but the change message is still sent.
            if (_doNotSave) return;

            switch (Type)
            {
                case GTGroupType.User:
                    var user = GTDataBase.GetInstance().GetUserGroup(Id);
                    user.BlnLocked =  Locked ? GTYesNo.Yes : GTYesNo.No;
                    user.IntSystemEnvId = SystemEnvId;
                    user.TxtComment = Comment;
                    user.TxtUserGroupName = Name;
                    
                    GTDataBase.GetInstance().SaveUserGroup(user);
                    break;

                case GTGroupType.Computer:
                    var computer = GTDataBase.GetInstance().GetComputerGroup(Id);
                    computer.BlnLocked = Locked ? GTYesNo.Yes : GTYesNo.No;
                    computer.IntSystemEnvId = SystemEnvId;
                    computer.TxtComment = Comment;
                    computer.TxtComputerGroupName = Name;
                    
                    GTDataBase.GetInstance().SaveComputerGroup(computer);
                    break;

                case GTGroupType.Project:
                    var project = GTDataBase.GetInstance().GetProjectGroup(Id);
                    project.BlnLocked = Locked ? GTYesNo.Yes : GTYesNo.No;
                    project.TxtComment = Comment;
                    project.TxtProjectGroupName = Name;
                    GTDataBase.GetInstance().SaveProjectGroup(project);
                    SimpleIoc.Default.GetInstance<GTComputerUserGroupViewModel>().FetchProjectGroups();
                    break;
                case GTGroupType.Unit:
                    var unit = GTDataBase.GetInstance().GetUnitGroup(Id);
                    unit.BlnLocked = Locked ? GTYesNo.Yes : GTYesNo.No;
                    unit.TxtComment = Comment;
                    unit.TxtUnitName = Name;
                    unit.UnitTyp = UnitTyp;
                    GTDataBase.GetInstance().SaveUnitGroup(unit);
                    break;
            }

            Messenger.Default.Send(new GTConfigGroupChangedMessage());
        }

        private void SetToDefault()
        {
            // Resets Id to 0 and Type to User; UnitTyp keeps its previous value.
            Name = "";
            Comment = "";
            Locked = false;
            SystemEnvId = 1;
            Id = 0;
            Type = GTGroupType.User;
        }
    }
}
