/*
 * Holds a bindable list of simple group DTOs of one kind, taken from the database singleton. Each
 * Fetch method clears the list and refills it with computer, project or user groups.
 * CreateNewGroup creates a group of the given kind in the database and appends it to the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.Util;

namespace GARDENOR.ViewModel {
    public class GTComputerUserGroupViewModel : ObservableCollection<GTSimpleGroupDto> {
        /// <summary>
        /// Ldap creates nothing, leaves the list unchanged and returns null; any value outside the
        /// four cases throws.
        /// </summary>
        public GTSimpleGroupDto CreateNewGroup(GTGroupType groupType) {
            GTSimpleGroupDto newGroup = null;
            switch (groupType) {
                case GTGroupType.Computer:
                    // Computer and user groups are created through the IGTDataBaseCreate
                    // interface, while project groups use a method on the instance directly.
                    newGroup = ((IGTDataBaseCreate)GTDataBase.GetInstance()).CreateComputerGroup().ToSimpleGroup();
                    break;

                case GTGroupType.Ldap:
                    break;

                case GTGroupType.User:
                    newGroup = ((IGTDataBaseCreate)GTDataBase.GetInstance()).CreateUserGroup().ToSimpleGroup();
                    break;

                case GTGroupType.Project:
                    newGroup = GTDataBase.GetInstance().CreateProjectGroup().ToSimpleGroup();
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(groupType), groupType, null);
            }

            if (newGroup != null) {
                Add(newGroup);
            }

            return newGroup;
        }

        public void FetchComputerGroups() {
            FillList(GTDataBase.GetInstance().GetComputerGroupsAsList());
        }

        public void FetchProjectGroups() {
            FillList(GTDataBase.GetInstance().GetProjectGroupsAsList());
        }

        public void FetchUserGroups() {
            FillList(GTDataBase.GetInstance().GetUserGroupsAsList());
        }

        private void FillList(IEnumerable<GTSimpleGroupDto> groups) {
            Clear();
            // Because Clear runs first, Contains only filters duplicates within the same source,
            // by the DTO's equality; the first occurrence is kept.
            foreach (GTSimpleGroupDto gtSimpleGroupDto in groups.Where(g => !Contains(g))) {
                Add(gtSimpleGroupDto);
            }
        }
    }
}
