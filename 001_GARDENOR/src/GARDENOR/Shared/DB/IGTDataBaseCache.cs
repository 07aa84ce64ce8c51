/*
 * Gathers every table loader behind one interface, so a cache holder can fill all its lists from a
 * single implementation. The DTO types come from both the GARDENOR.Shared.DB.DTO and Shared.DB.DTO
 * namespaces.
 */
using System.Collections.Generic;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Model;

namespace GARDENOR.Shared.DB {
   /// <summary>
   /// Each Create method returns a fresh list of DTOs, one for each table or relation, to be held
   /// as a cache, or null when the table cannot be read (the licence server cache then gives an
   /// empty list).
   /// </summary>
   public interface IGTDataBaseCache {
      #region DB

      /// <summary>
      /// Because the return type is List, a holder can add or remove cached entries in place. Since
      /// each call builds a new list, reloading means calling the method again and replacing the
      /// held reference.
      /// </summary>
      List<GTTblProjectGroupDto> CreateProjectGroupCache();

      /// <summary>
      /// CreateProjectsCache returns GTCreoProjectDto entries, while free style projects come from
      /// CreateFreeStyleProjectDtoCache further down.
      /// </summary>
      List<GTCreoProjectDto> CreateProjectsCache();
      List<GTTblProjectGroupDetailsDto> CreateProjectGroupDetailsCache();
      List<GTTblSystemEnvAddDto> CreateSystemEnvAddCache();

      List<GTTblSystemEnvDto> CreateSystemEnvCache();
      List<GTTblComputergroupDto> CreateComputerGroupsCache();

      List<GTTblComputerDto> CreateComputerCache();
      List<GTTblUserGroupDto> CreateUserGroupCache();
      List<GTTblUserDto> CreateUserCache();
      List<GTTblProjectEnvAddDto> CreateProjectenvaddCache();
      List<GTTblAccessGroupDto> CreateAccessGroupsCache();
      List<GTTblAccessGroupMemberDto> CreateGroupMembersCache();
      List<GTShadowUserDto> CreateShadowUsersCache();
      List<GTLdapQueryDto> CreateLdapQueryCache();
      List<GTTblGardenorStatusDto> CreateGardenorStatiCache();
      List<GTRightGroupsDto> CreateRightGroupsCache();
      List<GTRightRightGroupAssociationDto> CreateRightGroupsRightsCache();
      List<GTTblAccessGroupUsageDto> CreateAccessGroupUsagesCache();
      List<GTUserRightGroupAssociationDto> CreateUserRightGroupsCache();
      List<GTTblProjectRightsDto> CreateProjectRightsCache();
      /// <summary>
      /// GARDENORLicServerDto, GTCreoLicFilesDto and GTCreoLicServerDto are distinct types, so each
      /// of the three license loaders needs its own cache list.
      /// </summary>
      List<GARDENORLicServerDto> CreateGardenorLicServerCache();
      List<GTTblPsfFileAggregationDto> CreateTblPsfFileGroupAggregationCache();
      List<GTUnitDto> CreateUnitsCache();
      List<GTMultiUnitAggregationDto> CreateMultiUnitUnitAggregationDtoCache();
      List<GTFreeStyleProjectDto> CreateFreeStyleProjectDtoCache();
      List<GTProjectGroupingDto> CreateProjectGroupingCache();
      List<GTCreoLicFilesDto> CreateCreoLicFilesCache();
      List<GTCreoLicServerDto> CreateCreoLicServerCache();
      List<GTTblCustomProjectGroupAssociationDto> CreateCustomProjectGroupAssociationDtoCache();
      /// <summary>
      /// Sync server data is split across three methods: one for the servers, one for their
      /// environment relations and one for their usages.
      /// </summary>
      List<GTSyncServerEnvRelationDto> CreateSyncServerRelationCache();

      List<GTSyncServerDto> CreateSyncServerCache();

      List<GTSyncServerUsageDto> CreateSyncServerUsageCache();

      #endregion
   }
}
