/*
 * Keeps an in-memory copy of 32 database tables as lists of DTOs, each filled through the cache
 * manager that GTDataBase.GetCacheCreate returns, which is GTDataBaseCacheQuery.CacheManager. Each
 * property getter reads its backing field and asks the manager for the table only when that field
 * is null, then stores the result so later reads reuse the same list. Constructing an instance
 * subscribes it to the GTDatabaseLoaded message on the default MVVM Light messenger. On that
 * message ClearCache refetches every table at once and replaces whatever the getters or setters
 * had stored. The backing fields are the only shared state, written by the getters, the setters
 * and that handler.
 */
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB.DTO;
using Shared.DB;
using Shared.DB.DTO;
using Shared.DB.Model;
using Shared.Messages;
using System.Collections.Generic;

namespace GARDENOR.Shared.DB
{
    /// <summary>
    /// This class describes the database cache for data storage.
    /// </summary>
    public class GTDataBaseCache
    {
        #region private fields 

        /// <summary>
        /// Each field stays null until its property is first read or the database reports loaded;
        /// null means the table has not been fetched yet or its last fetch failed.
        /// </summary>
        private List<GTSyncServerUsageDto> _syncServerUsageDto;
        private List<GTTblAccessGroupDto> _tblAccessGroupDto;
        private List<GTTblAccessGroupMemberDto> _tblAccessGroupMembersDto;
        private List<GTTblAccessGroupUsageDto> _tblAccessGroupUsageDto;
        private List<GTTblComputerDto> _tblComputerDto;
        private List<GTTblComputergroupDto> _tblComputergroupDto;
        /// <summary>
        /// Backs TblCreoLicFilesDto. This field and _tblCreoLicServer below are the only fields
        /// here whose names lack the Dto suffix, so search by the property when tracing where they
        /// are reset.
        /// </summary>
        private List<GTCreoLicFilesDto> _tblCreoLicFiles;
        private List<GTCreoLicServerDto> _tblCreoLicServer;
        private List<GTTblCustomProjectGroupAssociationDto> _tblCustomProjectGroupAssociationDto;
        /// <summary>
        /// Backs ProjectGroupingDto, not a property named after this field. ClearCache refills it
        /// through CreateProjectGroupingCache.
        /// </summary>
        private List<GTProjectGroupingDto> _tblCustomProjectGroupDto;
        private List<GTFreeStyleProjectDto> _tblFreeStyleProjectDto;
        /// <summary>
        /// Backs TblGardenorLicServerDto, whose getter has no empty-list fallback, so a null left
        /// in this field reaches callers unchanged.
        /// </summary>
        private List<GARDENORLicServerDto> _tblGardenorLicServerDto;
        private List<GTTblGardenorStatusDto> _tblGardenorStatusDto;
        private List<GTLdapQueryDto> _tblLdapQueryDto;
        private List<GTMultiUnitAggregationDto> _tblMultiUnitAggregationDto;
        private List<GTCreoProjectDto> _tblProjectDto;
        private List<GTTblProjectEnvAddDto> _tblProjectenvaddDto;
        private List<GTTblProjectGroupDetailsDto> _tblProjectgroupdetailsDto;
        private List<GTTblProjectGroupDto> _tblProjectgroupDto;
        private List<GTTblProjectRightsDto> _tblProjectrightsDto;
        private List<GTTblPsfFileAggregationDto> _tblPsfFileGroupAggregationDto;
        private List<GTRightGroupsDto> _tblRightGroupDto;
        private List<GTRightRightGroupAssociationDto> _tblRightRightGroupAssociationDto;
        private List<GTShadowUserDto> _tblShadowUserDto;
        private List<GTSyncServerDto> _tblSyncserverDto;
        private List<GTSyncServerEnvRelationDto> _tblSyncserverenvrelationDto;
        private List<GTTblSystemEnvAddDto> _tblSystemenvaddDto;
        private List<GTTblSystemEnvDto> _tblSystemenvDto;
        private List<GTUnitDto> _tblUnitDto;
        private List<GTTblUserDto> _tblUserDto;
        private List<GTTblUserGroupDto> _tblUsergroupDto;
        private List<GTUserRightGroupAssociationDto> _tblUserRightGroupAssociationDto;

        #endregion

        /// <summary>
        /// Each getter fetches its table only while the field is null, so a setter given null makes
        /// the next read fetch again. A failed fetch leaves the field null and that read gets an
        /// empty list.
        /// </summary>
        public List<GTTblCustomProjectGroupAssociationDto> CustomProjectGroupAssociationDto
        {
            // Once the field is set, the getter hands back that same list object. A caller's Add
            // or Remove therefore changes the cache for every later reader. The fallback empty
            // list is not stored, so anything added to it is lost and the next read fetches again.
            get => _tblCustomProjectGroupAssociationDto ?? (_tblCustomProjectGroupAssociationDto = GTDataBase.GetCacheCreate().CreateCustomProjectGroupAssociationDtoCache()) ?? new List<GTTblCustomProjectGroupAssociationDto>();
            // A list assigned here is served to every reader until the next GTDatabaseLoaded
            // message, when ClearCache overwrites it with a fresh fetch.
            set => _tblCustomProjectGroupAssociationDto = value;
        }

        public List<GTMultiUnitAggregationDto> MultiUnitAggregationDto
        {
            get => _tblMultiUnitAggregationDto ?? (_tblMultiUnitAggregationDto = GTDataBase.GetCacheCreate().CreateMultiUnitUnitAggregationDtoCache()) ?? new List<GTMultiUnitAggregationDto>();
            set => _tblMultiUnitAggregationDto = value;
        }

        /// <summary>
        /// This property reads and writes _tblCustomProjectGroupDto. Assigning it therefore changes
        /// the value that the last assignment in ClearCache later overwrites.
        /// </summary>
        public List<GTProjectGroupingDto> ProjectGroupingDto
        {
            get => _tblCustomProjectGroupDto ?? (_tblCustomProjectGroupDto = GTDataBase.GetCacheCreate().CreateProjectGroupingCache()) ?? new List<GTProjectGroupingDto>();
            set => _tblCustomProjectGroupDto = value;
        }

        public List<GTSyncServerUsageDto> SyncServerUsageDto
        {
            // GetCacheCreate is called anew on each fetch, so the fetch goes to whatever
            // GTDataBaseCacheQuery.CacheManager holds at the time of the read.
            get => _syncServerUsageDto ?? (_syncServerUsageDto = GTDataBase.GetCacheCreate().CreateSyncServerUsageCache()) ?? new List<GTSyncServerUsageDto>();
            set => _syncServerUsageDto = value;
        }

        public List<GTTblAccessGroupDto> TblAccessGroupDto
        {
            get => _tblAccessGroupDto ?? (_tblAccessGroupDto = GTDataBase.GetCacheCreate().CreateAccessGroupsCache()) ?? new List<GTTblAccessGroupDto>();
            set => _tblAccessGroupDto = value;
        }

        public List<GTTblAccessGroupMemberDto> TblAccessGroupMembersDto
        {
            get => _tblAccessGroupMembersDto ?? (_tblAccessGroupMembersDto = GTDataBase.GetCacheCreate().CreateGroupMembersCache()) ?? new List<GTTblAccessGroupMemberDto>();
            set => _tblAccessGroupMembersDto = value;
        }

        public List<GTTblAccessGroupUsageDto> TblAccessGroupUsageDto
        {
            get => _tblAccessGroupUsageDto ?? (_tblAccessGroupUsageDto = GTDataBase.GetCacheCreate().CreateAccessGroupUsagesCache()) ?? new List<GTTblAccessGroupUsageDto>();
            set => _tblAccessGroupUsageDto = value;
        }

        public List<GTTblComputerDto> TblComputerDto
        {
            get => _tblComputerDto ?? (_tblComputerDto = GTDataBase.GetCacheCreate().CreateComputerCache()) ?? new List<GTTblComputerDto>();
            set => _tblComputerDto = value;
        }

        public List<GTTblComputergroupDto> TblComputergroupDto
        {
            get => _tblComputergroupDto ?? (_tblComputergroupDto = GTDataBase.GetCacheCreate().CreateComputerGroupsCache()) ?? new List<GTTblComputergroupDto>();
            set => _tblComputergroupDto = value;
        }

        public List<GTCreoLicFilesDto> TblCreoLicFilesDto
        {
            get => _tblCreoLicFiles ?? (_tblCreoLicFiles = GTDataBase.GetCacheCreate().CreateCreoLicFilesCache()) ?? new List<GTCreoLicFilesDto>();
            set => _tblCreoLicFiles = value;
        }

        public List<GTCreoLicServerDto> TblCreoLicServerDto
        {
            get => _tblCreoLicServer ?? (_tblCreoLicServer = GTDataBase.GetCacheCreate().CreateCreoLicServerCache()) ?? new List<GTCreoLicServerDto>();
            set => _tblCreoLicServer = value;
        }

        public List<GTFreeStyleProjectDto> TblFreeStyleProjectDto
        {
            get => _tblFreeStyleProjectDto ?? (_tblFreeStyleProjectDto = GTDataBase.GetCacheCreate().CreateFreeStyleProjectDtoCache()) ?? new List<GTFreeStyleProjectDto>();
            set => _tblFreeStyleProjectDto = value;
        }

        public List<GARDENORLicServerDto> TblGardenorLicServerDto
        {
            // This getter has no ?? new List at the end, unlike the others in this class. If the
            // fetch yields null, the caller receives null and must check for it, and the next read
            // tries the fetch again.
            get => _tblGardenorLicServerDto ?? (_tblGardenorLicServerDto = GTDataBase.GetCacheCreate().CreateGardenorLicServerCache());
            set => _tblGardenorLicServerDto = value;
        }

        public List<GTTblGardenorStatusDto> TblGardenorStatusDto
        {
            get => _tblGardenorStatusDto ?? (_tblGardenorStatusDto = GTDataBase.GetCacheCreate().CreateGardenorStatiCache()) ?? new List<GTTblGardenorStatusDto>();
            set => _tblGardenorStatusDto = value;
        }

        public List<GTLdapQueryDto> TblLdapQueryDto
        {
            get => _tblLdapQueryDto ?? (_tblLdapQueryDto = GTDataBase.GetCacheCreate().CreateLdapQueryCache()) ?? new List<GTLdapQueryDto>();
            set => _tblLdapQueryDto = value;
        }

        public List<GTCreoProjectDto> TblProjectDto
        {
            get => _tblProjectDto ?? (_tblProjectDto = GTDataBase.GetCacheCreate().CreateProjectsCache()) ?? new List<GTCreoProjectDto>();
            set => _tblProjectDto = value;
        }

        public List<GTTblProjectEnvAddDto> TblProjectenvaddDto
        {
            get => _tblProjectenvaddDto ?? (_tblProjectenvaddDto = GTDataBase.GetCacheCreate().CreateProjectenvaddCache()) ?? new List<GTTblProjectEnvAddDto>();
            set => _tblProjectenvaddDto = value;
        }

        public List<GTTblProjectGroupDetailsDto> TblProjectgroupdetailsDto
        {
            get => _tblProjectgroupdetailsDto ?? (_tblProjectgroupdetailsDto = GTDataBase.GetCacheCreate().CreateProjectGroupDetailsCache()) ?? new List<GTTblProjectGroupDetailsDto>();
            set => _tblProjectgroupdetailsDto = value;
        }

        public List<GTTblProjectGroupDto> TblProjectgroupDto
        {
            get => _tblProjectgroupDto ?? (_tblProjectgroupDto = GTDataBase.GetCacheCreate().CreateProjectGroupCache()) ?? new List<GTTblProjectGroupDto>();
            set => _tblProjectgroupDto = value;
        }

        public List<GTTblProjectRightsDto> TblProjectrightsDto
        {
            get => _tblProjectrightsDto ?? (_tblProjectrightsDto = GTDataBase.GetCacheCreate().CreateProjectRightsCache()) ?? new List<GTTblProjectRightsDto>();
            set => _tblProjectrightsDto = value;
        }

        public List<GTTblPsfFileAggregationDto> TblPsfFileGroupAggregationDto
        {
            get => _tblPsfFileGroupAggregationDto ?? (_tblPsfFileGroupAggregationDto = GTDataBase.GetCacheCreate().CreateTblPsfFileGroupAggregationCache()) ?? new List<GTTblPsfFileAggregationDto>();
            set => _tblPsfFileGroupAggregationDto = value;
        }

        public List<GTRightGroupsDto> TblRightGroupDto
        {
            get => _tblRightGroupDto ?? (_tblRightGroupDto = GTDataBase.GetCacheCreate().CreateRightGroupsCache()) ?? new List<GTRightGroupsDto>();
            set => _tblRightGroupDto = value;
        }

        public List<GTRightRightGroupAssociationDto> TblRightRightGroupAssociationDto
        {
            get => _tblRightRightGroupAssociationDto ?? (_tblRightRightGroupAssociationDto = GTDataBase.GetCacheCreate().CreateRightGroupsRightsCache()) ?? new List<GTRightRightGroupAssociationDto>();
            set => _tblRightRightGroupAssociationDto = value;
        }

        public List<GTShadowUserDto> TblShadowUserDto
        {
            get => _tblShadowUserDto ?? (_tblShadowUserDto = GTDataBase.GetCacheCreate().CreateShadowUsersCache()) ?? new List<GTShadowUserDto>();
            set => _tblShadowUserDto = value;
        }

        public List<GTSyncServerDto> TblSyncserverDto
        {
            get => _tblSyncserverDto ?? (_tblSyncserverDto = GTDataBase.GetCacheCreate().CreateSyncServerCache()) ?? new List<GTSyncServerDto>();
            set => _tblSyncserverDto = value;
        }

        public List<GTSyncServerEnvRelationDto> TblSyncserverenvrelationDto
        {
            get => _tblSyncserverenvrelationDto ?? (_tblSyncserverenvrelationDto = GTDataBase.GetCacheCreate().CreateSyncServerRelationCache()) ?? new List<GTSyncServerEnvRelationDto>();
            set => _tblSyncserverenvrelationDto = value;
        }

        public List<GTTblSystemEnvAddDto> TblSystemenvaddDto
        {
            get => _tblSystemenvaddDto ?? (_tblSystemenvaddDto = GTDataBase.GetCacheCreate().CreateSystemEnvAddCache()) ?? new List<GTTblSystemEnvAddDto>();
            set => _tblSystemenvaddDto = value;
        }

        public List<GTTblSystemEnvDto> TblSystemenvDto
        {
            get => _tblSystemenvDto ?? (_tblSystemenvDto = GTDataBase.GetCacheCreate().CreateSystemEnvCache()) ?? new List<GTTblSystemEnvDto>();
            set => _tblSystemenvDto = value;
        }

        /// <summary>
        /// Gets or sets the unit dto.
        /// </summary>
        /// <value>
        /// The unit dto.
        /// </value>
        public List<GTUnitDto> TblUnitDto
        {
            // Worked case of the shared pattern: the first read calls CreateUnitsCache once and
            // keeps its list. A second read returns that stored list without another fetch, unless
            // the setter or ClearCache replaced it in between.
            get => _tblUnitDto ?? (_tblUnitDto = GTDataBase.GetCacheCreate().CreateUnitsCache()) ?? new List<GTUnitDto>();
            set => _tblUnitDto = value;
        }

        public List<GTTblUserDto> TblUserDto
        {
            get => _tblUserDto ?? (_tblUserDto = GTDataBase.GetCacheCreate().CreateUserCache()) ?? new List<GTTblUserDto>();
            set => _tblUserDto = value;
        }

        public List<GTTblUserGroupDto> TblUsergroupDto
        {
            get => _tblUsergroupDto ?? (_tblUsergroupDto = GTDataBase.GetCacheCreate().CreateUserGroupCache()) ?? new List<GTTblUserGroupDto>();
            set => _tblUsergroupDto = value;
        }

        public List<GTUserRightGroupAssociationDto> TblUserRightGroupAssociationDto
        {
            // Each property keeps its own field, so resetting one table through its setter leaves
            // the other 31 cached lists untouched.
            get => _tblUserRightGroupAssociationDto ?? (_tblUserRightGroupAssociationDto =GTDataBase.GetCacheCreate().CreateUserRightGroupsCache()) ?? new List<GTUserRightGroupAssociationDto>();
            set => _tblUserRightGroupAssociationDto = value;
        }

        /// <summary>
        /// Each new instance registers itself as a separate recipient. Every live instance then
        /// refetches all tables on each GTDatabaseLoaded message, so two instances mean two full
        /// rounds of fetches.
        /// </summary>
        public GTDataBaseCache()
        {
            // Registration runs before any property can be read. If a load message arrives before
            // the first read, all fields are filled eagerly and the getters later find them
            // non-null.
            Messenger.Default.Register<GTDatabaseLoaded>(this, ClearCache);
        }

        /// <summary>
        /// Despite its name, this handler does not set the fields back to null. It immediately
        /// refetches all 32 tables, one after another in the order written, calling GetCacheCreate
        /// afresh for each one. The message object passed in is not read.
        /// </summary>
        private void ClearCache(GTDatabaseLoaded obj)
        {
            // Writing the fields rather than the properties means each table is fetched here
            // whether or not anything ever read it before.
            _tblPsfFileGroupAggregationDto = GTDataBase.GetCacheCreate().CreateTblPsfFileGroupAggregationCache();
            _tblGardenorStatusDto = GTDataBase.GetCacheCreate().CreateGardenorStatiCache();
            _tblCreoLicFiles = GTDataBase.GetCacheCreate().CreateCreoLicFilesCache();
            _tblCreoLicServer = GTDataBase.GetCacheCreate().CreateCreoLicServerCache();
            _tblLdapQueryDto = GTDataBase.GetCacheCreate().CreateLdapQueryCache();
            _tblAccessGroupDto = GTDataBase.GetCacheCreate().CreateAccessGroupsCache();
            _tblAccessGroupUsageDto = GTDataBase.GetCacheCreate().CreateAccessGroupUsagesCache();
            _tblAccessGroupMembersDto = GTDataBase.GetCacheCreate().CreateGroupMembersCache();
            _tblShadowUserDto = GTDataBase.GetCacheCreate().CreateShadowUsersCache();
            _tblUnitDto = GTDataBase.GetCacheCreate().CreateUnitsCache();
            _tblUserRightGroupAssociationDto = GTDataBase.GetCacheCreate().CreateUserRightGroupsCache();
            _tblRightRightGroupAssociationDto = GTDataBase.GetCacheCreate().CreateRightGroupsRightsCache();
            _tblRightGroupDto = GTDataBase.GetCacheCreate().CreateRightGroupsCache();
            _tblComputerDto = GTDataBase.GetCacheCreate().CreateComputerCache();
            _tblComputergroupDto = GTDataBase.GetCacheCreate().CreateComputerGroupsCache();
            _tblGardenorLicServerDto = GTDataBase.GetCacheCreate().CreateGardenorLicServerCache();
            _tblProjectDto = GTDataBase.GetCacheCreate().CreateProjectsCache();
            _tblProjectenvaddDto = GTDataBase.GetCacheCreate().CreateProjectenvaddCache();
            _tblProjectgroupDto = GTDataBase.GetCacheCreate().CreateProjectGroupCache();
            _tblProjectgroupdetailsDto = GTDataBase.GetCacheCreate().CreateProjectGroupDetailsCache();
            _tblProjectrightsDto = GTDataBase.GetCacheCreate().CreateProjectRightsCache();
            _tblSyncserverDto = GTDataBase.GetCacheCreate().CreateSyncServerCache();
            _tblSyncserverenvrelationDto = GTDataBase.GetCacheCreate().CreateSyncServerRelationCache();
            _tblSystemenvDto = GTDataBase.GetCacheCreate().CreateSystemEnvCache();
            _tblSystemenvaddDto = GTDataBase.GetCacheCreate().CreateSystemEnvAddCache();
            // A failed fetch leaves its field null, so that table is fetched again on its next
            // read.
            _tblUserDto = GTDataBase.GetCacheCreate().CreateUserCache();
            _tblUsergroupDto = GTDataBase.GetCacheCreate().CreateUserGroupCache();
            _tblFreeStyleProjectDto = GTDataBase.GetCacheCreate().CreateFreeStyleProjectDtoCache();
            _syncServerUsageDto = GTDataBase.GetCacheCreate().CreateSyncServerUsageCache();
            _tblMultiUnitAggregationDto = GTDataBase.GetCacheCreate().CreateMultiUnitUnitAggregationDtoCache();
            _tblCustomProjectGroupAssociationDto =GTDataBase.GetCacheCreate().CreateCustomProjectGroupAssociationDtoCache();
            // The last refresh is the table behind ProjectGroupingDto. A new cached table needs
            // both a property and an assignment in this method, or it keeps its pre-load contents
            // after a GTDatabaseLoaded message.
            _tblCustomProjectGroupDto = GTDataBase.GetCacheCreate().CreateProjectGroupingCache();
        }
    }
}
