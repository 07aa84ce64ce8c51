/*
 * Fills an observable list of projects from one of three database queries, and each call replaces
 * the whole content. The static methods only write group membership to the database and leave any
 * list unchanged, so a caller that shows the list must load it again to see the change.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Model;
using GARDENOR.Shared.DApp.Generic;

namespace GARDENOR.ViewModel
{
    public class GTProjectGroupEntryViewModel : ObservableCollection<GTSimpleProjectDto>
    {
        public void LoadAllProjectsNotInGrouping(GTProjectGroupingDto group)
        {
            FillList(GTDataBase.GetInstance().GetProjectsForCustomGroupAsSimpleGroup(group.IntId));
        }

        public void LoadAllProjectsNotInProjectGroup(GTSimpleGroupDto group)
        {
            FillList(GTDataBase.GetInstance().GetAllProjectsNotInProjectGroup(group));
        }

        public static void OnAddProjectToGrouping(long id, GTProjectType projectType, GTProjectGroupingDto group)
        {
            GTDataBase.GetInstance().AddProjectToGrouping(id, projectType, group);
        }

        public static void OnAddProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group)
        {
            GTDataBase.GetInstance().AddProjectToProjectGroup(id, prjType, group);
        }

        public static void OnRemoveProjectFromProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group)
        {
            GTDataBase.GetInstance().RemoveProjectToProjectGroup(id, prjType, group);
        }

        internal void FetchProjectGroupsEntries(long groupId)
        {
            FillList(GTDataBase.GetInstance().GetProjectGroupsEntriesAsList(groupId));
        }

        /// <summary>
        /// Clears before adding, so entries from the previous query never mix in. Clear raises one
        /// Reset notification, and each Add raises its own Add notification.
        /// </summary>
        private void FillList(IEnumerable<GTSimpleProjectDto> entries)
        {
            Clear();
            foreach (var entry in entries)
            {
                Add(entry);
            }
        }
    }
}
