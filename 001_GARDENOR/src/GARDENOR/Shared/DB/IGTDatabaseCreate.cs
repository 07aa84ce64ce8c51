/*
 * Declares the creation side of the database contract. Its methods make new records and return
 * them as DTOs, copy settings from one project to another, and attach users, projects, sync
 * servers and units to groups. It also imports computer and user lists and saves or prunes the
 * multi-unit tree. Separate read, update and delete interfaces sit beside it in the same
 * namespace.
 */
using System.Collections.Generic;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Shared.Import;
using Shared.DB.Enums;
using Shared.DB.Model;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.ViewModel;

namespace GARDENOR.Shared.DB
{
    public interface IGTDataBaseCreate
    {
        void CreateSystemEnv();
        GTTblAccessGroupDto CreateAccessGroup();
        GTTblProjectGroupDto CreateProjectGroup();
        /// <summary>
        /// Both arguments default to null, so callers may create a computer group without a name or
        /// comment. CreateUserGroup below follows the same pattern.
        /// </summary>
        GTTblComputergroupDto CreateComputerGroup(string name = null, string comment = null);

        GTTblUserGroupDto CreateUserGroup(string name = null, string comment = null);
        void CopyProjectEnvSettings(long origProjectId, long copyProjectId);
        /// <summary>
        /// The two copy methods around this one take an original and a copy id. This one takes a
        /// template id, and the target project is paired with a project type.
        /// </summary>
        void CopyProjectGroupSettings(long templateId, long newProjectId, GTProjectType prjType);
        void CopyProjectPsfSettings(long origProjectId, long copyProjectId, GTAccessGroupType accessType);
        GTCreoLicFilesDto CreatePsfKey();
        GTCreoLicServerDto CreateCreoLicServer();
        void AddUserToProjectGroup(long id, GTSimpleGroupDto group);
        void AddProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group);

        #region Unit/Tree
        void AddUnitToRoot(GTConfigGroup g);
        #endregion Unit/Tree

        void AddSyncServerToGroup(GTSyncServerDto srv, long groupId, GTAccessGroupType groupType);

        GTRightGroupsDto CreateRightGroup(string newName);

        #region Import
        void ImportCmps(IEnumerable<GTImportCmp> cmpList);

        void ImportUsers(IEnumerable<GTImportUsr> usrList);

        #endregion Import

        #region Shadow User

        GTShadowUserDto CreateShadowUser(GTShadowUserDto shadowUser);

        #endregion Shadow User

        #region Tree

        void SaveMultiUnitTree(GTUnitTreeViewModel model);

        void RemoveFromMultiUnitTree(GTTreeViewUnitItem itemToRemove);

        #endregion Tree

        #region ProjectGrouping

        void AddProjectToGrouping(long id, GTProjectType projectType, GTProjectGroupingDto group);
        GTProjectGroupingDto CreateProjectGrouping();
        #endregion ProjectGrouping
        GTUnitDto CreateUnit(string name, string comment, string configFolder);

    }
}
