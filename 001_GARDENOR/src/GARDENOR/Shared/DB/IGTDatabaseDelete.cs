/*
 * Declares the removal side of the database contract. It deletes single records by id, name or
 * DTO, clears whole sets of users, computers and groups, and unlinks users, computers, projects
 * and sync servers from groups, roles and groupings.
 */
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using Shared.DApp.Generic;
using Shared.DB.Enums;
using Shared.DB.Model;

namespace GARDENOR.Shared.DB
{
    public interface IGTDataBaseDelete
    {
        /// <summary>
        /// Only the two setting deletes return a bool. The project deletes return a project DTO,
        /// and every other member here returns nothing.
        /// </summary>
        bool DeleteEnvSetting(GTTblSystemEnvAddDto itemToDelete);
        bool DeletePrjEnvAddSetting(GTTblProjectEnvAddDto itemToDelete);
        GTCreoProjectDto DeleteProjectById(long id);
        /// <summary>
        /// The four Clear methods take no arguments, so no filter can be passed to narrow what they
        /// remove.
        /// </summary>
        void ClearUsers();
        void ClearComputerGroups();
        void ClearUserGroups();
        void ClearComputers();
        void DeleteAccessGroup(GTTblAccessGroupDto groupToDelete);
        void DeleteUserGroup(long id);
        void DeleteProjectGroup(long id);
        void DeleteComputerGroup(long id);
        void DeleteComputer(long id);
        void DeleteUser(long id);
        GTCreoProjectDto DeleteProjectByName(string projectName);
        void DeletePsfKey(GTCreoLicFilesDto key);
        void DeleteCreoLicServer(GTCreoLicServerDto key);

        void RemoveUserFromProjectGroup(long id, GTSimpleGroupDto group);
        void RemoveUserFromGroup(long id);
        void RemoveProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group);
        void RemoveComputerFromGroup(long id);
        void RemoveComputerFromRole(long cid, long rid);
        void RemoveUserFromRole(long uid, long rid);

        #region SyncServer

        void DeleteSyncServer(long srvIntId);
        #endregion SyncServer

        void DeleteQueryString(GTLdapQueryDto entry);

        #region Grouping
        void DeleteProjectGrouping(GTProjectGroupingDto key);
        void RemoveProjFromGrouping(GTProjectGroupingDto currentGrouping, IGTGenericProject selectedPrj);
        GTFreeStyleProjectDto DeleteFreeStyleProjectById(long id);
        #endregion Grouping

        void DeleteRightGroup(long groupId);
        /// <summary>
        /// A sync server link is named by the server id, the group id and the access group type
        /// together, the same triple AddSyncServerToGroup takes on the create interface.
        /// </summary>
        void RemoveSyncServerFromGroup(long id, long groupId, GTAccessGroupType groupType);
        void DeleteUnit(long groupId);
        void RemoveUserFromRightGroup(long userId, long groupId);

    }
}
