/*
 * Builds in-memory snapshots of database tables for the IGTDataBaseCache contract. Each public
 * method reads every row of one entity set through the context held by the given
 * GTAbstractDataBase, with change tracking off, and passes the entity list to the shared static
 * MapTo to get a DTO list. The methods share only that database reference and the class logger,
 * and keep nothing between calls, so they can run in any order and each call queries again. No
 * exception escapes: most methods log and return null, the licence server method returns an empty
 * list without logging, and the LDAP query method also turns a null mapping result into an empty
 * list.
 */
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Model;
using GARDENOR.Shared.DB;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.DB {
    /// <summary>
    /// Each method reads one whole table with no filter and no ordering, so rows come in whatever
    /// order the provider returns them. All methods share the same shape: load without tracking,
    /// materialise, map to a DTO list, on failure log the error and return null (the licence
    /// server cache returns an empty list). A new table is added by copying a method and changing
    /// the set and the two list types.
    /// </summary>
    public class GTCacheQueriesNonTracking : IGTDataBaseCache {
        /// <summary>
        /// One logger for all instances, named by NLog after this class, so every logged failure
        /// below carries the same logger name whichever database the instance wraps.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The only per-instance state, set once and then only read. Each method goes through its
        /// Entities property at call time, so whatever context that property yields at that moment
        /// is the one queried.
        /// </summary>
        private readonly GTAbstractDataBase _db;

        /// <summary>
        /// No null check is made here. A null db fails only inside each method's try, where the
        /// error is caught, so the instance is created without complaint and every cache comes back
        /// null.
        /// </summary>
        public GTCacheQueriesNonTracking(GTAbstractDataBase db) {
            _db = db;
        }

        /// <summary>
        /// Access groups. ToList runs the query inside the try, so connection and SQL errors reach
        /// the catch as well as mapping errors. AsNoTracking keeps the loaded entities out of the
        /// context's change tracker, so they are not watched for later saving.
        /// </summary>
        public List<GTTblAccessGroupDto> CreateAccessGroupsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblAccessGroup>, List<GTTblAccessGroupDto>>(_db.Entities.TblAccessGroup.AsNoTracking().ToList());
            } catch (Exception e) {
                // Any failure, whether a missing table, a lost connection or a bad mapping, ends
                // here with null, so GTDataBaseCache keeps no empty table in its place and reads it
                // again on its next use. The same holds for every method below.
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Access group usages, the same load, map and catch steps as above.
        /// </summary>
        public List<GTTblAccessGroupUsageDto> CreateAccessGroupUsagesCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblAccessGroupUsage>, List<GTTblAccessGroupUsageDto>>(_db.Entities.TblAccessGroupUsage.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Computers.
        /// </summary>
        public List<GTTblComputerDto> CreateComputerCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblComputer>, List<GTTblComputerDto>>(_db.Entities.TblComputer.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTTblComputergroupDto> CreateComputerGroupsCache() {
            try {
                // The set TblComputergroup holds GTTblComputerGroup entities, and they map to
                // GTTblComputergroupDto. The casing differs between these declared names, so a
                // rename has to follow each spelling as it stands.
                return GTAbstractDataBase.MapTo<List<GTTblComputerGroup>, List<GTTblComputergroupDto>>(_db.Entities.TblComputergroup.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Creo licence files, mapped from GTTblCreoLicFiles to GTCreoLicFilesDto.
        /// </summary>
        public List<GTCreoLicFilesDto> CreateCreoLicFilesCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblCreoLicFiles>, List<GTCreoLicFilesDto>>(_db.Entities.TblCreoLicFiles.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Creo licence servers.
        /// </summary>
        public List<GTCreoLicServerDto> CreateCreoLicServerCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblCreoLicServer>, List<GTCreoLicServerDto>>(_db.Entities.TblCreoLicServer.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTTblCustomProjectGroupAssociationDto> CreateCustomProjectGroupAssociationDtoCache() {
            try {
                // Associations between custom projects and groups, one DTO per row.
                return GTAbstractDataBase.MapTo<List<GTTblCustomProjectGroupAssociation>, List<GTTblCustomProjectGroupAssociationDto>>(_db.Entities.TblCustomProjectGroupAssociation.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTProjectGroupingDto> CreateProjectGroupingCache() {
            try {
                // The rows come from the set TblCustomProjectGroup and not from a set named after
                // grouping. The entity type given to MapTo, GTTblProjectGrouping, has to be that
                // set's element type for this line to compile.
                return GTAbstractDataBase.MapTo<List<GTTblProjectGrouping>, List<GTProjectGroupingDto>>(_db.Entities.TblCustomProjectGroup.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Free style projects.
        /// </summary>
        public List<GTFreeStyleProjectDto> CreateFreeStyleProjectDtoCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblFreeStyleProject>, List<GTFreeStyleProjectDto>>(_db.Entities.TblFreeStyleProject.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTTblAccessGroupMemberDto> CreateGroupMembersCache() {
            try {
                // The set name is plural (TblAccessGroupMembers), while the entity and DTO types
                // are singular.
                return GTAbstractDataBase.MapTo<List<GTTblAccessGroupMember>, List<GTTblAccessGroupMemberDto>>(_db.Entities.TblAccessGroupMembers.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other methods, this one uses a bare catch that logs nothing. On any failure
        /// it returns a usable empty list, so a caller cannot tell a failed read from an empty
        /// table.
        /// </summary>
        public List<GARDENORLicServerDto> CreateGardenorLicServerCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GARDENORLicServer>, List<GARDENORLicServerDto>>(_db.Entities.TblGARDENORLicServer.AsNoTracking().ToList());
            } catch {
                // A capacity of 0 only sets the initial storage. The caller can still add items to
                // the returned list.
                return new List<GARDENORLicServerDto>(0);
            }
        }

        /// <summary>
        /// Status rows, read from TblGardenorStatus.
        /// </summary>
        public List<GTTblGardenorStatusDto> CreateGardenorStatiCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblGardenorStatus>, List<GTTblGardenorStatusDto>>(_db.Entities.TblGardenorStatus.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTLdapQueryDto> CreateLdapQueryCache() {
            try {
                // The ?? fallback only acts if MapTo itself returns null. For example, if an empty
                // table gave a null mapping, the caller would receive a new empty list. An
                // exception still ends in the catch and yields null.
                return GTAbstractDataBase.MapTo<List<GTLdapQuery>, List<GTLdapQueryDto>>(_db.Entities.TblLdapQuery.AsNoTracking().ToList()) ??
                       new List<GTLdapQueryDto>();
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTMultiUnitAggregationDto> CreateMultiUnitUnitAggregationDtoCache() {
            try {
                // The entity type GTTblMultiUnitUnit is read from the set TblMultiUnitAggregation
                // and mapped to GTMultiUnitAggregationDto.
                return GTAbstractDataBase.MapTo<List<GTTblMultiUnitUnit>, List<GTMultiUnitAggregationDto>>(_db.Entities.TblMultiUnitAggregation.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Project environment additions, from TblProjectenvadd.
        /// </summary>
        public List<GTTblProjectEnvAddDto> CreateProjectenvaddCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblProjectEnvAdd>, List<GTTblProjectEnvAddDto>>(_db.Entities.TblProjectenvadd.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Project groups.
        /// </summary>
        public List<GTTblProjectGroupDto> CreateProjectGroupCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblProjectGroup>, List<GTTblProjectGroupDto>>(_db.Entities.TblProjectgroup.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Project group details, one DTO per detail row with no grouping by parent.
        /// </summary>
        public List<GTTblProjectGroupDetailsDto> CreateProjectGroupDetailsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblProjectGroupDetails>, List<GTTblProjectGroupDetailsDto>>(_db.Entities.TblProjectgroupdetails.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Project rights.
        /// </summary>
        public List<GTTblProjectRightsDto> CreateProjectRightsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblProjectRights>, List<GTTblProjectRightsDto>>(_db.Entities.TblProjectrights.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// All projects, mapped from GTTblProject to GTCreoProjectDto.
        /// </summary>
        public List<GTCreoProjectDto> CreateProjectsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblProject>, List<GTCreoProjectDto>>(_db.Entities.TblProject.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Right groups.
        /// </summary>
        public List<GTRightGroupsDto> CreateRightGroupsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTRightGroups>, List<GTRightGroupsDto>>(_db.Entities.TblRightGroup.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Associations between rights and right groups.
        /// </summary>
        public List<GTRightRightGroupAssociationDto> CreateRightGroupsRightsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTRightRightGroupAssociation>, List<GTRightRightGroupAssociationDto>>(_db.Entities.TblRightRightGroupAssociation.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Shadow users.
        /// </summary>
        public List<GTShadowUserDto> CreateShadowUsersCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTShadowUser>, List<GTShadowUserDto>>(_db.Entities.TblShadowUser.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Sync servers.
        /// </summary>
        public List<GTSyncServerDto> CreateSyncServerCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTSyncServer>, List<GTSyncServerDto>>(_db.Entities.TblSyncserver.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Relations between sync servers and environments, from TblSyncserverenvrelation.
        /// </summary>
        public List<GTSyncServerEnvRelationDto> CreateSyncServerRelationCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTSyncServerEnvRelation>, List<GTSyncServerEnvRelationDto>>(_db.Entities.TblSyncserverenvrelation.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        public List<GTSyncServerUsageDto> CreateSyncServerUsageCache() {
            try {
                // This set is named SyncServerUsage, without the Tbl prefix the other sets carry.
                return GTAbstractDataBase.MapTo<List<GTSyncServerUsage>, List<GTSyncServerUsageDto>>(_db.Entities.SyncServerUsage.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// System environment additions.
        /// </summary>
        public List<GTTblSystemEnvAddDto> CreateSystemEnvAddCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblSystemEnvAdd>, List<GTTblSystemEnvAddDto>>(_db.Entities.TblSystemenvadd.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// System environments.
        /// </summary>
        public List<GTTblSystemEnvDto> CreateSystemEnvCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblSystemEnv>, List<GTTblSystemEnvDto>>(_db.Entities.TblSystemenv.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// The method name mentions a group aggregation, but it reads the set TblPsfFileAggregation
        /// directly.
        /// </summary>
        public List<GTTblPsfFileAggregationDto> CreateTblPsfFileGroupAggregationCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblPsfFileAggregation>, List<GTTblPsfFileAggregationDto>>(_db.Entities.TblPsfFileAggregation.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Units.
        /// </summary>
        public List<GTUnitDto> CreateUnitsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTUnit>, List<GTUnitDto>>(_db.Entities.TblUnit.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Users, the whole table, loaded in one query.
        /// </summary>
        public List<GTTblUserDto> CreateUserCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblUser>, List<GTTblUserDto>>(_db.Entities.TblUser.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// User groups.
        /// </summary>
        public List<GTTblUserGroupDto> CreateUserGroupCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTTblUserGroup>, List<GTTblUserGroupDto>>(_db.Entities.TblUsergroup.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Associations between users and right groups.
        /// </summary>
        public List<GTUserRightGroupAssociationDto> CreateUserRightGroupsCache() {
            try {
                return GTAbstractDataBase.MapTo<List<GTUserRightGroupAssociation>, List<GTUserRightGroupAssociationDto>>(_db.Entities.TblUserRightGroupAssociation.AsNoTracking().ToList());
            } catch (Exception e) {
                Logger.Error(e);
                return null;
            }
        }
    }
}
