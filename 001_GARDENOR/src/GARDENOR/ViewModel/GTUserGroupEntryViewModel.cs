/*
 * Keeps an observable list of user, computer and group entries for the group editing screens.
 * Every load or fetch method replaces the whole list with the result of one database query. The
 * static methods only write a membership to the database and leave the list alone, while the
 * instance remove, delete and save methods also change the list. Entries are found by Id with
 * First, which throws InvalidOperationException when no entry matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Enums;

namespace GARDENOR.ViewModel
{
    public class GTUserGroupEntryViewModel : ObservableCollection<GTSimpleGroupEntryDto>
    {

		public void FetchProjectGroupsEntries(long id)
        {
            FillList(GTDataBase.GetInstance().GetProjectGroupEntriesAsList(id));
        }

        public void FetchRightGroupsEntries(GTRightGroupsDto group)
        {
            FillList(GTDataBase.GetInstance().GetRightGroupsEntriesAsList(group));
        }

        public void LoadAllComputerNotInGroup(GTSimpleGroupDto group)
        {
            FillList(GTDataBase.GetInstance().GetAllComputerNotInGroupAsList(group));
        }

        public void LoadAllNamedComputerNotInGroup(long groupId)
        {
            FillList(GTDataBase.GetInstance().GetAllNamedComputerNotInGroupAsList(groupId));
        }

        public void LoadAllNamedUsersNotInGroup(long groupId)
        {
            FillList(GTDataBase.GetInstance().GetAllNamedUsersNotInGroupAsList(groupId));
        }

        /// <summary>
        /// With addEmpty, a blank user entry built with -1 is added after the loaded users, so it
        /// comes last.
        /// </summary>
        public void LoadAllUsers(bool addEmpty)
        {
            FillList(GTDataBase.GetInstance().GetAllUsersAsList());
            if (addEmpty)
                Add(new GTSimpleGroupEntryDto("", GTGroupType.User, -1));
        }

        public void LoadAllUsersNotInGroup(GTSimpleGroupDto group)
        {
            FillList(GTDataBase.GetInstance().GetAllUsersNotInGroupAsList(group));
        }

        public void LoadAllUsersNotInProjectGroup(GTSimpleGroupDto group)
        {
            FillList(GTDataBase.GetInstance().GetAllUsersNotInProjectGroupAsList(group));
        }

        public void LoadAllUsersNotInRightGroup(GTRightGroupsDto group)
        {
            FillList(GTDataBase.GetInstance().GetAllUsersNotInRightGroupAsList(group));
        }

        /// <summary>
        /// Writes only to the database; load the list again to show the new member.
        /// </summary>
        public static void OnAddComputerToGroup(long id, GTSimpleGroupDto group)
        {
            GTDataBase.GetInstance().AddComputerToGroup(id, group);
        }

        public static void OnAddNamedComputerToGroup(long id, long groupId)
        {
            GTDataBase.GetInstance().AddNamedComputerToGroup(id, groupId);
        }

        public static void OnAddNamedUserToGroup(long id, long groupId)
        {
            GTDataBase.GetInstance().AddNamedUserToGroup(id, groupId);
        }

        public static void OnAddUserToGroup(long id, GTSimpleGroupDto group)
        {
            GTDataBase.GetInstance().AddUserToGroup(id, group);
        }

        public static void OnAddUserToProjectGroup(long id, GTSimpleGroupDto group)
        {
            GTDataBase.GetInstance().AddUserToProjectGroup(id, group);
        }

        public static void OnAddUserToRightGroup(long id, GTRightGroupsDto group)
        {
            GTDataBase.GetInstance().AddUserToRightGroup(id, group);
        }

        /// <summary>
        /// The database call comes before the lookup, so an id missing from the list throws only
        /// after the database removal.
        /// </summary>
        public void OnRemoveUserFromGroup(long uid, long rid, GTAccessGroupType type)
        {
            if (type == GTAccessGroupType.Usergroup)
                GTDataBase.GetInstance().RemoveUserFromGroup(uid);
            else if (type == GTAccessGroupType.Role)
                GTDataBase.GetInstance().RemoveUserFromRole(uid, rid);
            var dto = this.First(x => x.Id == uid);
            Remove(dto);
		}

		public void OnRemoveUserFromProjectGroup(long id, GTSimpleGroupDto group)
        {
            // The entry is looked up first, so an id missing from the list throws before the
            // database is changed.
            var dto = this.First(x => x.Id == id);
            GTDataBase.GetInstance().RemoveUserFromProjectGroup(id, group);
            Remove(dto);
        }

        internal void FetchNamedUserGroupsEntries(long id)
        {
            FillList(GTDataBase.GetInstance().GetNamedUserGroupsEntriesAsList(id));
        }

        internal void FetchUnitEntries(long id)
        {
            FillList(GTDataBase.GetInstance().GetAllUsersNotInUnitAsList());
        }

        internal void FetchUserGroupsEntries(long id)
        {
            FillList(GTDataBase.GetInstance().GetUserGroupsEntriesAsList(id));
        }

        internal void OnDelete(long id)
        {
            // The lookup comes before the delete, as in OnRemoveUserFromProjectGroup.
            var dto = this.First(x => x.Id == id);
            GTDataBase.GetInstance().DeleteUser(id);
            Remove(dto);

        }

        internal GTSimpleGroupEntryDto OnSave(long id)
        {
            var dto = this.First(x => x.Id == id);
            // The list is not changed here. dto is replaced by what SaveUser returns, and that
            // object receives UpdateUser and is returned.
            dto = GTDataBase.GetInstance().SaveUser(dto);
            dto.UpdateUser();
            // Saving with id 0 appends another blank user entry built with 0.
            if (id == 0)
                Add(new GTSimpleGroupEntryDto("", GTGroupType.User, 0));
            return dto;
        }

        /// <summary>
        /// Clears and then adds, so no entry from the previous query remains.
        /// </summary>
        private void FillList(IEnumerable<GTSimpleGroupEntryDto> entries)
        {
            Clear();
            foreach (var entry in entries)
            {
                Add(entry);
            }
        }

    }
}
