/*
 * Builds the lists that pickers and group editors show, reading only from the in-memory tables on
 * Cache. Most methods turn cached rows into simple group entries or project DTOs, leave out rows
 * already tied to a given group through membership, rights or detail tables, and attach a user
 * group name looked up by id, which defaults to empty. Lookup failures are mostly caught. A failed
 * exclusion query falls back to an empty exclusion list or to the unfiltered table, so callers get
 * a longer list instead of an exception. Several methods return the cached collections exactly as
 * Cache exposes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.DB.DTO;
using Shared.Extensions;

namespace GARDENOR.Shared.DB
{
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        /// <inheritdoc />
        public override IEnumerable<GTSimpleGroupEntryDto> GetAllComputerNotInGroupAsList(GTSimpleGroupDto group)
        {
            // A computer with a null IntComputerGroupId still passes the filter and gets -1 as its
            // entry id. Its name comes from the user group table, matched on the computer's group
            // id, and Find's null result becomes an empty name.
            return Cache.TblComputerDto.Where(x => x.IntComputerGroupId != group.Id).Select( g => new {g, groupName = Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == g.IntComputerGroupId)?.TxtUserGroupName ?? ""} ).Select(a => new {a, id= a.g.IntComputerGroupId ?? -1}).Select(a => a.a.g.ToSimpleGroupEntry(a.a.groupName, a.id)).ToList();
        }

        /// <inheritdoc />
        public override IEnumerable<GTSimpleGroupEntryDto> GetAllNamedComputerNotInGroupAsList(long groupId)
        {
            List<long?> usedComList;

            try
            {
                // Collects the member ids of computer-type entries in this access group. If this
                // query throws, the empty list below means no computer is excluded.
                usedComList = Cache.TblAccessGroupMembersDto.Where(x => x.AccessType == GTAccessType.Computer && x.IntGroupId == groupId).Select(x => x.IntMemberId).ToList();
            }
            catch
            {
                usedComList = new List<long?>(0);
            }

            try
            {
                // Every entry carries the requested groupId rather than the computer's own group
                // id.
                return Cache.TblComputerDto.Where(x => !usedComList.Contains(x.IntComputerId)).Select( x => x.ToSimpleGroupEntry("",groupId)).ToList();
            }
            catch
            {
                return Cache.TblComputerDto.Select( x => x.ToSimpleGroupEntry("",groupId)).ToList();
            }
        }

        /// <inheritdoc />
        public override IEnumerable<GTSimpleGroupEntryDto> GetAllNamedUsersNotInGroupAsList(long groupId)
        {
            List<long?> usedComList;

            try
            {
                usedComList = Cache.TblAccessGroupMembersDto.Where(x => x.AccessType == GTAccessType.User && x.IntGroupId == groupId).Select(x => x.IntMemberId).ToList();
            }
            catch
            {
                usedComList = new List<long?>(0);
            }

            List<GTSimpleGroupEntryDto> allEntries = new List<GTSimpleGroupEntryDto>();

            // A member id of -1 marks the generated "everybody" entry. It is offered first, and
            // only while it is not already a member.
            if(!usedComList.Contains(-1))
                allEntries.Add(GenerateEverybody().ToSimpleGroupEntry("",-1));

            try
            {
                allEntries.AddRange(Cache.TblUserDto.Where(x => !usedComList.Contains(x.IntUserId)).Select(x =>
                {
                    string usrGrp;
                    try
                    {
                        // First throws when no group matches, unlike the Find calls elsewhere, so
                        // that case is caught here and gives an empty group name.
                        usrGrp = Cache.TblUsergroupDto.First( y => y.IntUserGroupId == x.IntUserGroupId).TxtUserGroupName;
                    }
                    catch
                    {
                        usrGrp = string.Empty;
                    }

                    return x.ToSimpleGroupEntry(usrGrp,groupId);
                }).ToList());
            }
            catch
            {
                // ToList finishes before AddRange runs, so a failure above adds nothing.
                // allEntries then holds at most the everybody entry, and all users are added
                // unfiltered and without group names.
                allEntries.AddRange(Cache.TblUserDto.Select( x => x.ToSimpleGroupEntry("",groupId)).ToList());
            }

            return allEntries;
        }

        /// <inheritdoc />
        public override IEnumerable<GTSimpleProjectDto> GetAllProjectsNotInProjectGroup(GTSimpleGroupDto group)
        {
            List<GTSimpleProjectDto> allEntries = new List<GTSimpleProjectDto>();

            try
            {               
                // Creo projects are matched on IntProjectId and free-style projects on IntId, each
                // against rights rows of its own ProjectType. The two blocks are independent, so
                // if one fails the result still holds the other kind.
                List<long?> idList = Cache.TblProjectrightsDto.Where(x => x.IntProjectGroupId == group.Id && x.ProjectType == GTProjectType.Creo).Select(x => x.IntProjectId).ToList();
                allEntries.AddRange(Cache.TblProjectDto.Where(x => !idList.Contains(x.IntProjectId)).Select(prj => prj.ToSimpleProject("")).ToList());
            }
            catch
            {
            }

            try
            {
                List<long?> idList =  Cache.TblProjectrightsDto.Where(x => x.IntProjectGroupId == group.Id && x.ProjectType == GTProjectType.FreeStyle).Select(x => x.IntProjectId).ToList();
                allEntries.AddRange(Cache.TblFreeStyleProjectDto.Where(x => !idList.Contains(x.IntId)).Select(prj => prj.ToSimpleProject("")).ToList());
            }
            catch
            {
            }

            return allEntries;
        }

        /// <inheritdoc />
        public override IEnumerable<GTCreoLicFilesDto> GetAllPsfKeys()
        {
            return Cache.TblCreoLicFilesDto;
        }

        /// <inheritdoc />
        public override List<GTTreeViewUnitItemDto> GetAllRootUnits()
        {
            try
            {
                // Root units are aggregation rows whose AncestorId is -1. A row whose UnitId
                // matches no cached unit is logged and skipped rather than failing the whole list.
                List<GTMultiUnitAggregationDto> tbl = Cache.MultiUnitAggregationDto.Where(x => x.AncestorId == -1).ToList();
                List<GTTreeViewUnitItemDto> ret = new List<GTTreeViewUnitItemDto>();
                foreach (GTMultiUnitAggregationDto child in tbl)
                    try
                    {
                        ret.Add(new GTTreeViewUnitItemDto { IntId = child.IntId, AncestorId = child.AncestorId, Unit = Cache.TblUnitDto.First(x => x.IntId == child.UnitId)});
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e);
                    }

                return ret;

            }
            catch
            {
                return new List<GTTreeViewUnitItemDto>(0);
            }
        }

        /// <inheritdoc />
        public override IEnumerable<GTUnitDto> GetAllUnits()
        {
            return Cache.TblUnitDto;
        }

        /// <inheritdoc />
        public override IEnumerable<string> GetAllUnitTypes()
        {
            try
            {
                // The query is deferred and runs when the caller enumerates it. Distinct keeps
                // first occurrences in order, so the types come back sorted, for example
                // "B","A","B" gives "A","B".
                return Cache.TblUnitDto.Select(x => x.UnitTyp).Where(x => !x.IsEmpty()).OrderBy(x => x).Distinct();

            }
            catch
            {
                return new List<string>(0);
            }
        }

        /// <inheritdoc />
        public override IEnumerable<GTTblUserGroupDto> GetAllUserGroup()
        {
            return Cache.TblUsergroupDto;
        }

        /// <inheritdoc />
        public override IEnumerable<GTSimpleGroupEntryDto> GetAllUsersAsList()
        {
            List<GTSimpleGroupEntryDto> ret = new List<GTSimpleGroupEntryDto>();

            foreach (GTTblUserDto item in Cache.TblUserDto)
            {
                // A user whose group is not found gets an empty name, and a null group id becomes
                // -1.
                string groupname = this.Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == item.IntUserGroupId)?.TxtUserGroupName ?? "";
                long userGroupId      = item.IntUserGroupId ?? -1;

                try
                {
                    ret.Add(item.ToSimpleGroupEntry(groupname, userGroupId));
                }
                catch (Exception e)
                {
                    Logger.Debug(e);
                }
            }

            return ret;
        }

        /// <inheritdoc />
        public override IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInGroupAsList(GTSimpleGroupDto group)
        {
            // Same pattern as the computer list above. Users whose IntUserGroupId is null are kept
            // and get -1 as their id.
            var found = Cache.TblUserDto.Where(x => x.IntUserGroupId != group.Id).Select(g => new { g, groupName = Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == g.IntUserGroupId)?.TxtUserGroupName ?? "" }).Select( a => new {a, id= a.g.IntUserGroupId ?? -1}).Select( a => a.a.g.ToSimpleGroupEntry(a.a.groupName, a.id)).ToList();

            return found;
        }

        /// <inheritdoc />
        public override IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInProjectGroupAsList(GTSimpleGroupDto group)
        {
            // Users already listed in this project group's details are excluded. The rest carry
            // their own user group id, or -1, with empty group names.
            List <long?> idList =  Cache.TblProjectgroupdetailsDto.Where(x => x.IntProjectGroupId == group.Id).Select(x => x.IntUserId).ToList();
            var          found  = Cache.TblUserDto.Where(x => !idList.Contains(x.IntUserId)).Select(( g ) => new {g, id= g.IntUserGroupId ?? -1}).Select( a => a.g.ToSimpleGroupEntry("" ,a.id)).ToList();
           
            return found;
        }
    }
}
