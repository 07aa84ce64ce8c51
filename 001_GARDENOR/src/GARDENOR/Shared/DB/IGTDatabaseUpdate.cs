/*
 * Declares the update side of the database contract. It saves users, computers, groups, projects,
 * licence servers, environments, sync servers and LDAP queries, and attaches or detaches PSF keys,
 * users, computers and LDAP queries. It also edits right groups and their rights. Most Save
 * methods return a DTO of the type they receive, while SaveUnitGroup, SaveProjectGroup,
 * SavePosToProjectGrouping and every Add or Remove method return nothing.
 */
using Shared.DB.Enums;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Model;

namespace GARDENOR.Shared.DB
{
    public interface IGTDataBaseUpdate
    {
        /// <summary>
        /// One GTPsfKeyUsageDto type carries both group and project assignments. The method called,
        /// not the argument type, separates group use from project use.
        /// </summary>
        void AddPsfToGroup(GTPsfKeyUsageDto psfKeyUsageDto);
        void RemovePsfFromGroup(GTPsfKeyUsageDto psfKeyUsageDto);
        void AddPsfToProject(GTPsfKeyUsageDto psfKeyUsageDto);
        void RemovePsfFromProject(GTPsfKeyUsageDto psfKeyUsageDto);
        /// <summary>
        /// Takes an id, the access group and a GTAccessGroupType, and returns a usage DTO rather
        /// than the group itself.
        /// </summary>
        GTTblAccessGroupUsageDto SaveAccessGroupForGroup(long userId, GTTblAccessGroupDto accessGroup, GTAccessGroupType type);
        GTSimpleGroupEntryDto SaveUser(GTSimpleGroupEntryDto element);
        GTTblUserGroupDto SaveUserGroup(GTTblUserGroupDto userGroup);
        GTTblComputergroupDto SaveComputerGroup(GTTblComputergroupDto compGroup);
        /// <summary>
        /// AddUserToGroup takes a group DTO, while AddNamedUserToGroup takes only a group id. The
        /// computer methods below follow the same split.
        /// </summary>
        void AddUserToGroup(long id, GTSimpleGroupDto group);
        void AddNamedUserToGroup(long id, long groupId);
        GTSimpleGroupEntryDto SaveComputer(GTSimpleGroupEntryDto element);
        GTCreoProjectDto SaveProject(GTCreoProjectDto tblProject);
        void AddComputerToGroup(long id, GTSimpleGroupDto group);
        void AddNamedComputerToGroup(long id, long groupId);

        #region QsLdap
        /// <summary>
        /// Besides the group id, the save takes an isLocked flag that has no default, so every
        /// caller must supply it.
        /// </summary>
        GTLdapQueryDto SaveLdapQuery(GTLdapQueryDto query, long groupId, bool isLocked);
        void AddLdapToGroup(long id, long groupId);
        #endregion QsLdap

        GARDENORLicServerDto SaveGardenorLicServer(GARDENORLicServerDto tblLicServer);

        #region PtcLicense
        void UpdateCreoPsfFile(GTCreoLicFilesDto psf);
        void UpdateCreoLicServer(GTCreoLicServerDto creoLicServerDto);
        #endregion PtcLicense

        void SaveUnitGroup(GTUnitDto unit);

        #region Gardenor
        GTTblSystemEnvDto SaveSystemEnv(GTTblSystemEnvDto tblSystemEnv);
        #endregion Gardenor

        #region PrjGrp
        /// <summary>
        /// Group type and position are plain ints here, not enums.
        /// </summary>
        void SavePosToProjectGrouping(long pId, int groupType, long groupId, int pos);
        GTProjectGroupingDto SaveProjectGrouping(GTProjectGroupingDto g);
        void SaveProjectGroup(GTTblProjectGroupDto group);
        #endregion

        #region ShadowUser

        void UpdateShadowUser(GTSimpleGroupEntryDto ctx);

        #endregion ShadowUser

        GTSyncServerDto SaveSyncServer(GTSyncServerDto tblSyncServer);

        void ModifyGroupRightRight(long groupId, int rightId, string value);
        void UpdateAccessGroup(GTTblAccessGroupDto currentGroup);

        #region QS
        void MakeAdvancedExtensions();
        void AddUserToRightGroup(long id, GTRightGroupsDto group);
        void ModifyRightGroup(GTRightGroupsDto group);
        #endregion QS

        #region CloudEnv
        GTTblProjectEnvAddDto SavePrjEnvAddSetting(GTTblProjectEnvAddDto itemToSave);
        GTTblSystemEnvAddDto SaveEnvSetting(GTTblSystemEnvAddDto itemToSave);
        #endregion CloudEnv

        GTFreeStyleProjectDto SaveFreeStyleProject(GTFreeStyleProjectDto project);
    }
}
