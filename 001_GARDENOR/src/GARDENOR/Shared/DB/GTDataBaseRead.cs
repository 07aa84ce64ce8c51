/*
 * Answers read-only lookups for computers, users, projects, right groups, access groups and unit
 * trees from the in-memory Cache of table DTOs. Only GetAllAuthorizationGroupViewModel reads
 * Entities instead. Methods filter cached lists by foreign key, join access-group tables, or test
 * whether a name is free. Many catch any exception and return a fixed fallback (null, false, true,
 * 0, an empty DTO or list) in place of throwing. Several return deferred LINQ queries that are
 * evaluated against the cache each time the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Shared.DB;
using Shared.DB.Enums;
using Shared.DB.Model;
using Shared.Enums.SUT;

using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;




namespace GARDENOR.Shared.DB
{
    public abstract partial class
        GTDataBaseRead :
        GTDataBaseCacheQuery
    {
        protected  IEnumerable<GTTblComputergroupDto> GetComputerGroups()
        {
            return Cache.TblComputergroupDto;
        }

        protected IEnumerable<GTTblComputerDto> GetComputerGroupsEntries(
            Int64 id)
        {
            // Returns a deferred filter, so computers added to the cache before enumeration are
            // included.
            return Cache.TblComputerDto.Where(
                x => x.IntComputerGroupId == id);
        }

        protected IEnumerable<GTTblUserDto> GetProjectGroupMembers(
            Int64 id)
        {
            // The user ids are materialized once so the later Contains does not rerun this filter
            // for each user. For example, project group 5 with detail rows for users 3 and 7 gives
            // [3, 7], and only those two users are returned.
            var idList = Cache.TblProjectgroupdetailsDto
                .Where(x => x.IntProjectGroupId == id)
                .Select(x => x.IntUserId)
                .ToList();

            return Cache.TblUserDto.Where(x => idList.Contains(x.IntUserId));
        }

        protected IEnumerable<GTTblProjectGroupDto> GetProjectGroups()
        {
            return Cache.TblProjectgroupDto;
        }

        protected IEnumerable<GTTblUserDto> GetRightGroupsEntries(
            Int64 id)
        {
            // The association subquery is rebuilt and scanned for every user, so the work grows
            // with users times associations. Users without an association row for this right group
            // are left out.
            return Cache.TblUserDto.Where(x => Cache
                .TblUserRightGroupAssociationDto
                .Where(y => y.IntRightGroupId == id)
                .Select(z => z.IntUserId).Contains(x.IntUserId));
        }

        protected IEnumerable<GTTblUserDto> GetUserGroupsEntries(
            Int64 id)
        {
            return Cache.TblUserDto.Where(
                x => x.IntUserGroupId == id);
        }

        /// <summary>
        /// Get project item defined by its name
        /// </summary>
        /// <param name="text">project name</param>
        /// <returns>found instance of project for passed name, or null
        /// if none matched</returns>
        protected GTTblProject SearchProjectByProjectName(
            String text)
        {
            try
            {
                // First throws when no project has this name; the catch logs it and returns null,
                // as the summary states.
                return MapTo<GTCreoProjectDto, GTTblProject>(
                    Cache.TblProjectDto.First(
                       x => x.TxtApplProiName == text));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }

        public override bool CheckChildUnitIsInTree(
            Int64 ancestorId,
            Int64 unitId)
        {   
            try
            {
                // Succeeds only if an aggregation row pairs exactly this ancestor with this unit;
                // any exception is reported as false.
                return Cache.MultiUnitAggregationDto.Any(
                    x => x.AncestorId == ancestorId &&
                         x.UnitId == unitId);
            }
            catch
            {
                return false;
            }
        }

        public override List<GTMultiUnitAggregationDto> CheckChildUnitIsLeaf(
            Int64 intId)
        {
            // Returns an empty list when intId is the ancestor of no aggregation row.
            return Cache.MultiUnitAggregationDto.Where(
                x => x.AncestorId == intId).ToList();
        }

        public override bool CheckEveryoneForProject(Int64 intProjectId,
            GTProjectType prjType)
        {
            // Without an Entities context the project counts as allowed, and the cache is not
            // consulted.
            if (Entities is null)
                return true;

            try
            {
                // Project rights are joined to access-group usages on project group id equal to
                // the usage's UserId, then to the group's members. Only active, Yes-status rights
                // of this project and type count, and only through a ProjectRights usage whose
                // user-type member has id -1.
                var everyoneRights = Cache.TblProjectrightsDto.Join(
                            Cache.TblAccessGroupUsageDto,
                            pr => pr.IntProjectGroupId,
                            agu => agu.UserId,
                            (pr, agu) => new { pr, agu })
                            .Join(Cache.TblAccessGroupMembersDto,
                                a => a.agu.GroupId,
                                agm => agm.IntGroupId,
                                (a, agm) => new { a, agm })
                            .Where(a => a.a.agu.UsageType ==
                                    GTAccessGroupType.ProjectRights &&
                                    a.agm.AccessType == GTAccessType.User &&
                                    a.a.pr.IntProjectId == intProjectId &&
                                    a.a.pr.IntStatus ==
                                    GTYesNo.Yes &&
                                    a.a.pr.ProjectType == prjType &&
                                    a.agm.IntMemberId == -1)
                            .Select(a => a.a.agu.IntId);

                return everyoneRights.Any();
            }
            catch
            {
                // A failure while querying is treated the same as a match, giving true.
                return true;
            }
        }

        public override Boolean CheckFreeStyleProjectName(
            String prjName, Boolean isNew = false)
        {
            try
            {
                // A new name passes only if no row uses it yet. An existing record may still find
                // its own name once, so two rows named "A" make an edit return false.
                if (isNew)
                {
                    return Cache.TblFreeStyleProjectDto.Where(
                            x => x.ProjectName == prjName).ToList().Count <= 0;
                }

                return Cache.TblFreeStyleProjectDto.Where(
                        x => x.ProjectName == prjName).ToList().Count <= 1;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Same count rule as CheckFreeStyleProjectName, applied to TxtProjectName in the project
        /// table.
        /// </summary>
        public override Boolean CheckProjectName(
            String prjName, Boolean isNew = false)
        {
            try
            {
                if (isNew)
                {
                    return Cache.TblProjectDto.Where(
                            x => x.TxtProjectName == prjName).ToList().Count <= 0;
                }

                return Cache.TblProjectDto.Where(
                        x => x.TxtProjectName == prjName).ToList().Count <= 1;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Same count rule again, applied to right group names; an exception returns true.
        /// </summary>
        public override Boolean CheckRightGroupName(
            String grpName, Boolean isNew = false)
        {
            try
            {
                if (isNew)
                {
                    return Cache.TblRightGroupDto.Where(
                            x => x.TxtRightGroupName == grpName).ToList().Count <= 0;
                }

                return Cache.TblRightGroupDto.Where(
                        x => x.TxtRightGroupName == grpName).ToList().Count <= 1;
            }
            catch
            {
                return true;
            }
        }

        public override Boolean ComputerNameExists(
            Int64 ownId,
            String name)
        {
            // The record's own id is excluded, so keeping its current name is not reported as a
            // clash. An id not in the table means every computer is checked.
            return Cache.TblComputerDto.Any(
                x => x.TxtComputerName == name &&
                     x.IntComputerId != ownId);
        }

        

        public override Int64 CountProjectConfigRights()
        {
            try
            {
                // Counts only right-to-group links for right id 0 whose right group is assigned to
                // at least one user.
                return Cache.TblRightRightGroupAssociationDto.Count(
                    x => x.IntRightId == 0 &&
                         Cache.TblUserRightGroupAssociationDto.Any(
                             y => y.IntRightGroupId == x.IntRightGroupId)
                );
            }
            catch
            {
                // ignored
            }
            // Reached only after an exception was swallowed above.
            return 0;
        }

        public override GTTblAccessGroupDto
            GetAccessGroupForGroup(
                Int64 unitIntId,
                GTAccessGroupType unit)
        {
            try
            {
                // Both First calls throw when the usage or its group is missing. The catch then
                // returns a new empty DTO instead of null.
                var accessUsage = Cache.TblAccessGroupUsageDto.First(
                    x => x.UserId == unitIntId && x.UsageType == unit);

                return Cache.TblAccessGroupDto.First(
                    x => x.IntId == accessUsage.GroupId);
            }
            catch
            {
                return new GTTblAccessGroupDto();
            }
        }

        public override IEnumerable<GTTblAccessGroupDto>
            GetAllAuthorizationGroupViewModel()
        {
            try
            {
                // The null-conditional stops ordering when the table is null, leaving groups null.
                var groups = Entities
                       .TblAccessGroup
                       ?.OrderBy(x => x.TxtGroupName)
                       .ToList();

                // If the mapping yields null, an empty list is returned in its place.
                return MapTo<List<GTTblAccessGroup>, List<GTTblAccessGroupDto>>(
                           groups) ??
                       new List<GTTblAccessGroupDto>();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
                return new List<GTTblAccessGroupDto>(0);
            }
        }

        public override IEnumerable<Int64> GetAllChildUnits()
        {
            try
            {
                // Locked units and rows whose AncestorId is 0 or below are dropped. A unit listed
                // under several ancestors appears once per row.
                return Cache.MultiUnitAggregationDto.Join(
                            Cache.TblUnitDto,
                            agg => agg.UnitId,
                            u => u.IntId,
                            (agg, u) => new { agg, u })
                        .Where(a => a.u.BlnLocked != GTYesNo.Yes)
                        .Where(a => a.agg.AncestorId > 0)
                        .Select(a => a.agg.UnitId);
            }
            catch
            {
                return new List<long>(0);
            }
        }

        public override IEnumerable<GTSimpleGroupEntryDto> GetAllComputerAsList()
        {
            // Each computer's group name comes from a linear Find over the cached groups, or ""
            // when none matches. A null group id becomes -1, and ToList runs the whole projection
            // at once.
            return Cache.TblComputerDto.Select(g =>
                new
                {
                    g,
                    groupName =
                        Cache.TblComputergroupDto.Find(
                            x => x.IntComputerGroupId ==
                                 g.IntComputerGroupId)?.TxtComputerGroupName ?? ""
                }).Select(a => new
                {
                    a,
                    id = a.g.IntComputerGroupId ?? -1
                }).Select(a => a.a.g.ToSimpleGroupEntry(a.a.groupName, a.id))
                .ToList();
        }
    }
}
