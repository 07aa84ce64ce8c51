using GARDENOR.Shared.DB.DTO;
using NLog;
using Shared.DB.Model;
using Shared.DB.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.DB
{
    /// <summary>
    /// Every Create method reads one whole table, maps the rows to DTOs with
    /// GTAbstractDataBase.MapTo, and logs the error and returns null if reading or mapping throws,
    /// so a failed read is not cached as an empty table (the licence server cache returns an
    /// empty list). Rows are read straight from the DbSet without AsNoTracking, so the context
    /// tracks every entity loaded here.
    /// </summary>
    public class GTCacheQueriesTracking : IGTDataBaseCache
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// All queries go through this database's Entities context. The instance is only held here
        /// and is never disposed by this class.
        /// </summary>
        private readonly GTAbstractDataBase _db;

        /// <summary>
        /// Initializes a new instance of the <see cref="GTCacheQueriesTracking"/> class.
        /// </summary>
        public GTCacheQueriesTracking(GTAbstractDataBase db)
        {
            // db is not checked for null. A null shows up later as an exception inside each Create
            // method's try block, and that method then returns null.
            _db = db;
        }

        /// <summary>
        /// Creates a cached list of <see cref="GTTblAccessGroupDto"/>s
        /// </summary>
        public List<GTTblAccessGroupDto> CreateAccessGroupsCache()
        {
            try
            {
                // ToList runs the query inside the try block, so connection and query errors are
                // caught along with mapping errors. MapTo receives rows that are already loaded.
                return GTAbstractDataBase.MapTo<List<GTTblAccessGroup>, List<GTTblAccessGroupDto>>(_db.Entities.TblAccessGroup.ToList());
            }
            catch (Exception e)
            {
                // Null, not an empty list: GTDataBaseCache keeps nothing and reads the table again
                // on its next use.
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// <see cref="GTTblAccessGroupUsage"/> table cache.
        /// </summary>
        public List<GTTblAccessGroupUsageDto> CreateAccessGroupUsagesCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblAccessGroupUsage>, List<GTTblAccessGroupUsageDto>>(_db.Entities.TblAccessGroupUsage.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTTblCustomProjectGroupAssociation"/> records.
        /// </summary>
        public List<GTTblCustomProjectGroupAssociationDto> CreateCustomProjectGroupAssociationDtoCache()
        {
            try
            {
                // TblCustomProjectGroupAssociation is loaded in full. No filter is applied here or
                // in any other method of this class.
                return GTAbstractDataBase.MapTo<List<GTTblCustomProjectGroupAssociation>, List<GTTblCustomProjectGroupAssociationDto>>(
                _db.Entities.TblCustomProjectGroupAssociation.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTProjectGroupingDto"/> records.
        /// </summary>
        public List<GTProjectGroupingDto> CreateProjectGroupingCache()
        {
            try
            {
                // Reads TblCustomProjectGroup, whose rows are mapped as GTTblProjectGrouping into
                // GTProjectGroupingDto.
                return GTAbstractDataBase.MapTo<List<GTTblProjectGrouping>,
                    List<GTProjectGroupingDto>>(_db.Entities.TblCustomProjectGroup.ToList());
            }
            catch (Exception e)
            {

                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTTblComputerDto"/> records.
        /// </summary>
        public List<GTTblComputerDto> CreateComputerCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblComputer>, List<GTTblComputerDto>>(_db.Entities.TblComputer.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        ///  Returns a list of <see cref="GTTblComputergroupDto"/>s and performs projection to DTO Objects.
        /// </summary>
        public List<GTTblComputergroupDto> CreateComputerGroupsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblComputerGroup>, List<GTTblComputergroupDto>>(_db.Entities.TblComputergroup.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTCreoLicFilesDto"/> elements.
        /// </summary>
        public List<GTCreoLicFilesDto> CreateCreoLicFilesCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblCreoLicFiles>, List<GTCreoLicFilesDto>>(_db.Entities.TblCreoLicFiles.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTCreoLicServerDto"/> elements.
        /// </summary>
        public List<GTCreoLicServerDto> CreateCreoLicServerCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblCreoLicServer>, List<GTCreoLicServerDto>>(_db.Entities.TblCreoLicServer.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }

        }

        /// <summary>
        /// Returns a cache of <see cref="GTFreeStyleProjectDto"/> elements.
        /// </summary>
        public List<GTFreeStyleProjectDto> CreateFreeStyleProjectDtoCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblFreeStyleProject>,
                    List<GTFreeStyleProjectDto>>(_db.Entities.TblFreeStyleProject.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTTblAccessGroupMemberDto"/> elements.
        /// </summary>
        public List<GTTblAccessGroupMemberDto> CreateGroupMembersCache()
        {
            try
            {
                // The set is named TblAccessGroupMembers, with a plural, unlike most other sets in
                // this class.
                return GTAbstractDataBase.MapTo<List<GTTblAccessGroupMember>, List<GTTblAccessGroupMemberDto>>(_db.Entities.TblAccessGroupMembers.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }
        /// <summary>
        /// Returns a listing of all <see cref="GARDENORLicServerDto"/>s.
        /// </summary>
        public List<GARDENORLicServerDto> CreateGardenorLicServerCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GARDENORLicServer>, List<GARDENORLicServerDto>>(_db.Entities.TblGARDENORLicServer.ToList());
            }
            catch
            {
                return new List<GARDENORLicServerDto>(0);
            }
        }

        /// <summary>
        /// Gets a listing of <see cref="GTTblGardenorStatusDto"/> records.
        /// </summary>
        public List<GTTblGardenorStatusDto> CreateGardenorStatiCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblGardenorStatus>, List<GTTblGardenorStatusDto>>(_db.Entities.TblGardenorStatus.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the cached values of GTLdapQuery instances.
        /// </summary>
        public List<GTLdapQueryDto> CreateLdapQueryCache()
        {
            try
            {
                // Only this method and CreateMultiUnitUnitAggregationDtoCache replace a null
                // mapping result with an empty list. The catch block still handles thrown
                // exceptions.
                return GTAbstractDataBase.MapTo<List<GTLdapQuery>, List<GTLdapQueryDto>>(
                          _db.Entities.TblLdapQuery.ToList()) ?? new List<GTLdapQueryDto>();

            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Reads TblMultiUnitAggregation, maps its GTTblMultiUnitUnit rows into
        /// GTMultiUnitAggregationDto, and returns null if the read throws or an empty list if the
        /// mapping yields null.
        /// </summary>
        public List<GTMultiUnitAggregationDto> CreateMultiUnitUnitAggregationDtoCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblMultiUnitUnit>, List<GTMultiUnitAggregationDto>>
                    (_db.Entities.TblMultiUnitAggregation.ToList()) ?? new List<GTMultiUnitAggregationDto>();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Acquires the listing of cached <see cref="GTTblProjectEnvAddDto"/> object.
        /// </summary>
        public List<GTTblProjectEnvAddDto> CreateProjectenvaddCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblProjectEnvAdd>, List<GTTblProjectEnvAddDto>>(_db.Entities.TblProjectenvadd.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a list of <see cref="GTTblProjectGroupDto"/>s.
        /// </summary>
        public List<GTTblProjectGroupDto> CreateProjectGroupCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblProjectGroup>, List<GTTblProjectGroupDto>>(_db.Entities.TblProjectgroup.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a list of <see cref="GTTblProjectGroupDetails"/> records and converts to DTO object.
        /// </summary>
        public List<GTTblProjectGroupDetailsDto> CreateProjectGroupDetailsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblProjectGroupDetails>,
                    List<GTTblProjectGroupDetailsDto>>(_db.Entities.TblProjectgroupdetails.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a list of <see cref="GTTblProjectRightsDto"/> and performs projection to DTO Objects.
        /// </summary>
        public List<GTTblProjectRightsDto> CreateProjectRightsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblProjectRights>, List<GTTblProjectRightsDto>>(_db.Entities.TblProjectrights.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of all <see cref="GTCreoProjectDto"/>s (mapping to <see cref="GTTblProject"/> instances).
        /// </summary>
        public List<GTCreoProjectDto> CreateProjectsCache()
        {
            try
            {
                // GTTblProject rows map into GTCreoProjectDto, so the entity and the DTO do not
                // share a base name.
                return GTAbstractDataBase.MapTo<List<GTTblProject>, List<GTCreoProjectDto>>(_db.Entities.TblProject.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Cache of right groups.
        /// </summary>
        public List<GTRightGroupsDto> CreateRightGroupsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTRightGroups>,
                    List<GTRightGroupsDto>>(_db.Entities.TblRightGroup.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Cache of right to right group.
        /// </summary>
        public List<GTRightRightGroupAssociationDto> CreateRightGroupsRightsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTRightRightGroupAssociation>,
                    List<GTRightRightGroupAssociationDto>>(_db.Entities.TblRightRightGroupAssociation.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a cache of <see cref="GTShadowUserDto"/> instances.
        /// </summary>
        public List<GTShadowUserDto> CreateShadowUsersCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTShadowUser>, List<GTShadowUserDto>>(_db.Entities.TblShadowUser.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a cache of <see cref="GTSyncServerDto"/> instances.
        /// </summary>
        public List<GTSyncServerDto> CreateSyncServerCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTSyncServer>, List<GTSyncServerDto>>(_db.Entities.TblSyncserver.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a cache of <see cref="GTSyncServerEnvRelation"/> records.
        /// </summary>
        public List<GTSyncServerEnvRelationDto> CreateSyncServerRelationCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTSyncServerEnvRelation>,
                    List<GTSyncServerEnvRelationDto>>(_db.Entities.TblSyncserverenvrelation.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a cache of <see cref="GTSyncServerUsageDto"/> records.
        /// </summary>
        public List<GTSyncServerUsageDto> CreateSyncServerUsageCache()
        {
            try
            {
                // This set is named SyncServerUsage, without the Tbl prefix the other sets use.
                return GTAbstractDataBase.MapTo<List<GTSyncServerUsage>,
                    List<GTSyncServerUsageDto>>(_db.Entities.SyncServerUsage.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a list of <see cref="GTTblSystemEnvAdd"/> records.
        /// </summary>
        public List<GTTblSystemEnvAddDto> CreateSystemEnvAddCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblSystemEnvAdd>,
                    List<GTTblSystemEnvAddDto>>(_db.Entities.TblSystemenvadd.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets the <see cref="GTTblSystemEnvDto"/> list and performs projection into Data Transfer Object.
        /// </summary>
        public List<GTTblSystemEnvDto> CreateSystemEnvCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblSystemEnv>, List<GTTblSystemEnvDto>>(_db.Entities.TblSystemenv.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Gets a cache of <see cref="GTTblPsfFileAggregationDto"/> records.
        /// </summary>
        public List<GTTblPsfFileAggregationDto> CreateTblPsfFileGroupAggregationCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblPsfFileAggregation>,
                    List<GTTblPsfFileAggregationDto>>(_db.Entities.TblPsfFileAggregation.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns a cache of <see cref="GTUnitDto"/> records.
        /// </summary>
        public List<GTUnitDto> CreateUnitsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTUnit>,
                    List<GTUnitDto>>(_db.Entities.TblUnit.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns cache of Users
        /// </summary>
        public List<GTTblUserDto> CreateUserCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblUser>,
                    List<GTTblUserDto>>(_db.Entities.TblUser.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns cache of UserGroups
        /// </summary>
        public List<GTTblUserGroupDto> CreateUserGroupCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTTblUserGroup>,
                    List<GTTblUserGroupDto>>(_db.Entities.TblUsergroup.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Returns cache of UserRightGroups
        /// </summary>
        public List<GTUserRightGroupAssociationDto> CreateUserRightGroupsCache()
        {
            try
            {
                return GTAbstractDataBase.MapTo<List<GTUserRightGroupAssociation>,
                    List<GTUserRightGroupAssociationDto>>(_db.Entities.TblUserRightGroupAssociation.ToList());
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }
    }
}
