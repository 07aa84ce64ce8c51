/*
 * Declares the read side of the database contract. It covers system environments and their extra
 * settings; access, user, computer and project groups; PTC licence files and servers; sync
 * servers; right groups and rights; LDAP queries; shadow users; and the unit tree. Several lookups
 * resolve data for one user name, machine name or unit id, so the same kind of setting can be read
 * per user, per computer or per unit. The name checks return a bool for use before a save, and the
 * region markers only group members for readers.
 */
using System.Collections.Generic;
using GARDENOR.Configurator.ViewModel;
using Shared.DB.Enums;
using Shared.DB.Model;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.ViewModel;

namespace GARDENOR.Shared.DB
{
     public interface IGTDataBaseRead
    {
        List<GTTblSystemEnvDto> GetAllSystemEnv();
        List<GTTblSystemEnvDto> GetSysEnvs();
        List<GTTblSystemEnvAddDto> GetAllSystemEnvAdd();
        /// <summary>
        /// These four methods each take a single key and return extra environment settings for it.
        /// The key is a system environment id, a machine name, a unit id or a user name.
        /// </summary>
        IEnumerable<GTTblSystemEnvAddDto> GetEnvSettings(long systemEnvId);
        IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForComputer(string machineName);
        IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForUnit(long currentUnitIntId);
        IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForUser(string userName);
        GTTblSystemEnvDto GetSystemEnv(long id);
        GTTblSystemEnvDto GetSystemEnvForUser(string userName);
        GTTblSystemEnvDto GetSystemEnvForComputer(string machineName);
        /// <summary>
        /// The id is paired with a GTAccessGroupType argument, so the type passed must match the
        /// kind of group the id belongs to.
        /// </summary>
        GTTblAccessGroupDto GetAccessGroupForGroup(long unitIntId, GTAccessGroupType unit);
        List<GTTblAccessGroupDto> GetAllAccessGroups();
        List<GTTblAccessGroupUsageDto> GetAllAccessGroupUsages();
        List<GTTblAccessGroupMemberDto> GetAllGroupMembers();
        List<GTShadowUserDto> GetAllShadowUsers();
        List<GTTblComputergroupDto> GetAllComputerGroups();
        List<GTTblUserDto> GetAllUser();
        List<GTTblComputerDto> GetAllComputer();
        long CountProjectConfigRights();
        List<GTCreoProjectDto> GetAllProjects();
        List<GTTblProjectEnvAddDto> GetAllProjectenvadd();
        List<GTTblProjectGroupDto> GetAllProjectGroup();

        #region PtcLicense
        IEnumerable<GTPsfKeyUsageDto> GetPsfKeyUsage(long id, GTAccessGroupType type);
        IEnumerable<GTCreoLicFilesDto> GetAllPsfKeys();
        List<GTCreoLicFilesDto> GetAllCreoLicFiles();
        List<GTCreoLicServerDto> GetAllCreoLicServer();
        /// <summary>
        /// The id is a nullable long, so callers may pass null. The result for null is left to the
        /// implementation.
        /// </summary>
        GTCreoLicServerDto GetPtcLicServerById(long? id);
        #endregion PtcLicense

        /// <summary>
        /// Both existence checks take the caller's own id next to the name. An implementation can
        /// therefore tell the record being edited apart from another record with the same name.
        /// </summary>
        bool UsernameExists(long ownId, string name);
        bool ComputerNameExists(long ownId, string name);

        List<GTCreoProjectDto> GetProjects();
        IEnumerable<GTSimpleGroupDto> GetUserGroupsAsList();
        IEnumerable<GTSimpleGroupDto> GetComputerGroupsAsList();
        IEnumerable<GTSimpleGroupEntryDto> GetUserGroupsEntriesAsList(long id);
        IEnumerable<GTSimpleGroupEntryDto> GetComputerGroupsEntriesAsList(long id);

        IEnumerable<GTSimpleGroupEntryDto> GetNamedUserGroupsEntriesAsList(long id);
        IEnumerable<GTSimpleGroupEntryDto> GetNamedComputerGroupsEntriesAsList(long id);

        /// <summary>
        /// The Named variants take a plain group id. The Get...NotInGroupAsList methods further
        /// down take a GTSimpleGroupDto instead, so callers pick the one that matches what they
        /// hold.
        /// </summary>
        IEnumerable<GTSimpleGroupEntryDto> GetAllNamedUsersNotInGroupAsList(long groupId);
        IEnumerable<GTSimpleGroupEntryDto> GetAllNamedComputerNotInGroupAsList(long groupId);

        IEnumerable<GTSimpleProjectDto> GetProjectGroupsEntriesAsList(long groupId);
        #region Grouping

        List<GTTblCustomProjectGroupAssociationDto> GetProjectsForCustomGroup(long customGroupId);
        /// <summary>
        /// The project type is a plain int here, not the GTProjectType enum used by other members,
        /// so callers pass its numeric value.
        /// </summary>
        List<GTTblCustomProjectGroupAssociationDto> GetGroupsForGrouping(long id, int projectType);
        IEnumerable<GTProjectGroupingDto> GetProjectGrouping();
        List<GTTblCustomProjectGroupAssociationDto> GetProjectGroupingAssoc();
        IEnumerable<GTSimpleGroupDto> GetProjectGroupsAsList();
        IEnumerable<GTSimpleGroupEntryDto> GetProjectGroupEntriesAsList(long id);
        IEnumerable<GTSimpleProjectDto> GetProjectsForCustomGroupAsSimpleGroup(long groupIntId);
        /// <summary>
        /// Sync servers in a group and not in a group are both looked up by an id plus a
        /// GTAccessGroupType. Together, the pair names the group.
        /// </summary>
        IEnumerable<GTSyncServerAggregationDto> GetSynchSerForGroup(long id, GTAccessGroupType type);
        IEnumerable<GTSyncServerDto> GetSyncServerNotInGroup(long groupId, GTAccessGroupType groupType);
        List<GTSyncServerEnvRelationDto> GetSyncServerEnvByEnvId(long intSystemEnvId);
        /// <summary>
        /// Takes an id and a system environment id and returns one relation, not a list like
        /// GetSyncServerEnvByEnvId above.
        /// </summary>
        GTSyncServerEnvRelationDto GetSyncServerRelation(long intId, long intSystemEnvId);
        List<GTSyncServerDto> GetSyncServers();


        #endregion Grouping

        GTSyncServerDto GetSyncServer(long id);

        /// <summary>
        /// These take no argument, so the current user and machine come from whatever context the
        /// implementation reads, not from the caller.
        /// </summary>
        GTTblUserGroupDto GetUserGroupForCurrentUser();
        GTTblComputergroupDto GetComputerGroupForCurrentMachine();

        #region AuthorizationGroupViewModel
        IEnumerable<GTTblAccessGroupDto> GetAllAuthorizationGroupViewModel();
        #endregion AuthorizationGroupViewModel

        IEnumerable<GTTblUserGroupDto> GetAllUserGroup();
        IEnumerable<GTTblUserGroupDto> GetUserGroups();

        IEnumerable<GTSimpleProjectDto> GetAllProjectsNotInProjectGroup(GTSimpleGroupDto group);

        #region RightManagement
        List<GTRightGroupsDto> GetAllRightGroups();
        List<GTTblProjectRightsDto> GetAllProjectRights();
        IEnumerable<GTRightRightGroupAssociationDto> GetRightGroupRights(long groupId);
        List<GTRightRightGroupAssociationDto> GetAllRightGroupsRights();
        List<GTUserRightGroupAssociationDto> GetAllUserRightGroups();
        IEnumerable<string> GetLdapForUnit(long unitId);
        #endregion RightManagement
        IEnumerable<GTSimpleGroupEntryDto> GetAllUsersAsList();
        /// <summary>
        /// The isNew flag defaults to false. CheckFreeStyleProjectName and CheckRightGroupName
        /// follow the same name check pattern with the same default.
        /// </summary>
        bool CheckProjectName(string prjName, bool isNew = false);

        #region Ldap
        IEnumerable<GTLdapQueryDto> GetLdapQueries(long groupId);
        List<GTLdapQueryDto> GetAllLdapQuery();
        bool HasLdapQueries();

        #endregion Ldap

        #region Gardenor
        IEnumerable<GTSimpleGroupEntryDto> GetAllComputerAsList();
        /// <summary>
        /// A GARDENOR licence server is looked up per system environment id.
        /// </summary>
        GARDENORLicServerDto GetGardenorLicServer(long envId);
        List<GARDENORLicServerDto> GetAllGardenorLicServer();
        /// <summary>
        /// Takes no argument and returns a single licence server DTO, unlike the lookup above that
        /// is keyed by environment.
        /// </summary>
        GARDENORLicServerDto GetCurrentLicServers();
        List<GTTblGardenorStatusDto> GetAllGardenorStati();
        #endregion Gardenor

        #region MultiUnit
        bool CheckChildUnitIsInTree(long ancestorId, long unitId);

        #endregion MultiUnit
        #region Excel

        IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInUnitAsList();

        #endregion Excel

        bool CheckFreeStyleProjectName(string prjName, bool isNew = false);
        IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInGroupAsList(GTSimpleGroupDto group);
        IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInRightGroupAsList(GTRightGroupsDto group);
        IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInProjectGroupAsList(GTSimpleGroupDto group);
        IEnumerable<GTSimpleGroupEntryDto> GetAllComputerNotInGroupAsList(GTSimpleGroupDto group);

        #region ShadowUser

        /// <summary>
        /// Shadow users are looked up by a string sid. CreateShadowUser on the create interface
        /// takes a whole DTO instead.
        /// </summary>
        GTShadowUserDto GetShadowUser(string sid);

        #endregion ShadowUser

        #region For Client use

        List<GTSyncServerDto> GetAllSyncServer();
        List<GTSyncServerEnvRelationDto> GetAllSyncServerRelation();
        IEnumerable<string> GetChildTypes(long id);
        /// <summary>
        /// Takes a config group id and returns a single unit DTO.
        /// </summary>
        GTUnitDto GetUnitGroup(long configGroupId);

        #endregion For Client use

        GTTblComputergroupDto GetComputerGroup(long id);
        GTTblProjectGroupDto GetProjectGroup(long id);

        #region Env

        GTTblUserGroupDto GetUserGroup(long id);

        #endregion Env

        IEnumerable<GTUnitDto> GetAllUnits();

        #region Rights
        IEnumerable<GTRightRightGroupAssociationDto> GetUserRights(string userName);
        GTTblUserDto GetUserById(long userId);
        GTTblUserDto GetUserByName(string userName);
        #endregion Rights

        IEnumerable<GTRightRightGroupAssociationDto> GetUserRightsForComputer(string name);
        IEnumerable<GTRightRightGroupAssociationDto> GetUserRightsForLdap();

        #region MULTIUNIT_PROJECTSETTINGSCONTROL
        #region ACCESS_MODEL

        #region TEMPLATEPROJECT
        GTCreoProjectDto GetProjectById(long id);
        GTCreoProjectDto GetProjectByProjectName(string text);
        #endregion TEMPLATEPROJECT

        IEnumerable<GTRightRightGroupAssociationDto> GetEverybodyRights();

        /// <summary>
        /// For the given user name, returns project DTOs grouped in a dictionary, each string key
        /// mapping to a list.
        /// </summary>
        Dictionary<string, List<GTCreoProjectDto>> GetProjectForUser(string userName);

        IEnumerable<GTRightGroupsDto> GetRightGroups();
        IEnumerable<GTSimpleGroupEntryDto> GetRightGroupsEntriesAsList(GTRightGroupsDto group);
        IEnumerable<GTRightGroupsDto> GetRightGroupsForUser(string name);
        #endregion ACCESS_MODEL
        #region PROJECTGROUP
        List<GTTblProjectGroupDto> GetProjectGroupForProject(long pid);
        List<GTTblProjectGroupDetailsDto> GetAllProjectGroupDetails();
        List<GTTblUserDto> GetUsersForProjectGroup(GTTblProjectGroupDto group);
        #endregion PROJECTGROUP
        #region FREESTYLEMODEL
        List<GTFreeStyleProjectDto> GetFreeStyleProjects();
        GTFreeStyleProjectDto GetFreeStyleProjectById(long id);
        #endregion FREESTYLEMODEL
        #endregion MULTIUNIT_PROJECTSETTINGSCONTROL

        #region QS
        bool CheckRightGroupName(string grpName, bool isNew = false);
        #endregion QS

        IEnumerable<GTConfigGroup> GetConfigGroups();

        IEnumerable<string> GetAllUnitTypes();

        List<GTTreeViewUnitItemDto> GetAllRootUnits();

        IEnumerable<long> GetAllChildUnits();

        /// <summary>
        /// The level is a long passed with the ancestor id, and a single item comes back.
        /// GetChildUnits below returns a sequence for one id instead.
        /// </summary>
        GTTreeViewUnitItemDto GetChildUnit(long ancestorId, long level);

        IEnumerable<GTTreeViewUnitItemDto> GetChildUnits(long id);

        /// <summary>
        /// Returns a list of aggregation rows for one unit id rather than a bool, so callers
        /// inspect the rows themselves.
        /// </summary>
        List<GTMultiUnitAggregationDto> CheckChildUnitIsLeaf(long intId);
        /// <summary>
        /// These four project queries share the id plus GTProjectType pair, so each project id is
        /// passed together with its type.
        /// </summary>
        bool CheckEveryoneForProject(long intProjectId,GTProjectType prjType);
        IEnumerable<string> GetUsersForProject(long intProjectId,GTProjectType prjType);
        IEnumerable<string> GetComputerForProject(long intProjectId,GTProjectType prjType);
        IEnumerable<string> GetLdapQueriesForProject(long intProjectId,GTProjectType prjType);
        IEnumerable<GTTblProjectEnvAddDto> GetPrjEnvSettings(long prjId);
        #region SINGLEITEM
        IEnumerable<GTTblUserDto> GetUsersForUnit(long unitId);

        IEnumerable<GTTblComputerDto> GetComputerForUnit(long unitId);

        #endregion SINGLEITEM

    }
}
