/*
 * Reads projects, project groups and their access-group members from the collections held in
 * Cache, as one part of GTDataBaseRead. Most methods filter or join the cached DTO collections
 * with LINQ and turn matching rows into simple group entries, lists or single DTOs. Many lookups
 * sit in try/catch blocks, so a failure yields an empty collection, a partly filled result or
 * null. Only the two single-project lookups log the exception they catch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DApp.Generic;
using Shared.Enums.SUT;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Model;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB
{
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        #region properties
        #endregion
        #region methods

        /// <summary>
        /// Without Entities, an empty list is returned before any cached table is touched.
        /// Otherwise the query chains project rights to access group usage (IntProjectGroupId
        /// matched to UserId), then to group members, then to LDAP queries (IntMemberId cast
        /// against IntId as long? so the key types match). Only active ProjectRights rows of the
        /// given project and type with Ldap members pass. The query runs when the caller enumerates
        /// it.
        /// </summary>
        public override IEnumerable<string> GetLdapQueriesForProject(long intProjectId, GTProjectType prjType)
        {
            // check if the entities are available
            if (Entities is null) return new List<string>(0);

            // retrieve all assiciated ldap's queries for project
            return Cache.TblProjectrightsDto
                .Join(
                    Cache.TblAccessGroupUsageDto,
                    pr => pr.IntProjectGroupId,
                    agu => agu.UserId,
                    (pr, agu) => new
                    {
                        pr,
                        agu
                    })
                .Join(
                    Cache.TblAccessGroupMembersDto,
                    a => a.agu.GroupId,
                    agm => agm.IntGroupId,
                    (a, agm) => new
                    {
                        a,
                        agm
                    })
                .Join(
                    Cache.TblLdapQueryDto,
                    a => a.agm.IntMemberId,
                    lq => (long?)lq.IntId,
                    (a, lq) => new
                    {
                        a,
                        lq
                    })
                .Where(a => a.a.a.agu.UsageType == GTAccessGroupType.ProjectRights &&
                            a.a.agm.AccessType == GTAccessType.Ldap &&
                            a.a.a.pr.IntProjectId == intProjectId &&
                            a.a.a.pr.IntStatus == GTYesNo.Yes &&
                            a.a.a.pr.ProjectType == prjType)
                .Select(a => a.lq.Query);
        }

        public override IEnumerable<GTSimpleGroupEntryDto> GetNamedComputerGroupsEntriesAsList(long id)
        {
            // Any exception, including the one First throws when the group id is unknown, gives an
            // empty list even if members exist.
            try
            {
                var members = Cache.TblAccessGroupMembersDto
                    .Where(x => x.AccessType == GTAccessType.Computer && x.IntGroupId == id)
                    .Select(x => x.IntMemberId)
                    .ToList();
                // Every entry carries the group's name, so the name is read once before the
                // computers are mapped.
                var groupName = Cache.TblAccessGroupDto.First(x => x.IntId == id).TxtGroupName;
                return Cache.TblComputerDto
                    .Where(x => members.Contains(x.IntComputerId))
                    .Select(g => g.ToSimpleGroupEntry(groupName, id))
                    .ToList();
            }
            catch
            {
                return new List<GTSimpleGroupEntryDto>(0);
            }
        }

        public override IEnumerable<GTSimpleGroupEntryDto> GetNamedUserGroupsEntriesAsList(long id)
        {
            // Member ids are nullable, so rows without a member id are kept here and simply match
            // no user.
            List<long?> members;
            try
            {
                members = Cache.TblAccessGroupMembersDto
                    .Where(x => x.AccessType == GTAccessType.User && x.IntGroupId == id)
                    .Select(x => x.IntMemberId)
                    .ToList();
            }
            catch
            {
                members = new List<long?>(0);
            }

            var g = new List<GTSimpleGroupEntryDto>();
            // A member id of -1 becomes one entry for GenerateEverybody, with an empty group name
            // and id -1, ahead of the named users.
            if (members.Contains(-1))
                g.Add(GenerateEverybody().ToSimpleGroupEntry("", -1));
            try
            {
                // If no group has this id, First throws and the catch returns g, which then holds
                // at most the -1 entry.
                var groupName = Cache.TblAccessGroupDto.First(x => x.IntId == id).TxtGroupName;
                g.AddRange(
                    Cache.TblUserDto
                        .Where(x => members.Contains(x.IntUserId))
                        .Select(u => u.ToSimpleGroupEntry(groupName, id))
                        .ToList());
                return g;
            }
            catch
            {
                return g;
            }
        }

        public override IEnumerable<GTTblProjectEnvAddDto> GetPrjEnvSettings(long prjId)
        {
            // Not wrapped in try/catch, and the filter runs when the caller enumerates the result.
            return Cache.TblProjectenvaddDto.Where(x => x.IntProjectId == prjId);
        }

        public override GTCreoProjectDto GetProjectById(long id)
        {
            // An exception is logged and turned into null.
            try
            {
                return Cache.TblProjectDto.Find(x => x.IntProjectId == id);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        public override GTCreoProjectDto GetProjectByProjectName(string text)
        {
            try
            {
                // First throws when no project has this name, so an unknown name is logged as an
                // error and returns null.
                return Cache.TblProjectDto.First(x => x.TxtApplProiName == text);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
        }

        public override Dictionary<string, List<GTCreoProjectDto>> GetProjectForUser(string userName)
        {
            var r = new Dictionary<string, List<GTCreoProjectDto>>();
            try
            {
                // ToList takes a snapshot of the projects, and CheckAddProjectToDict is called
                // once for each project with the shared dictionary.
                var prjs = Cache.TblProjectDto.ToList();
                foreach (var prj in prjs) CheckAddProjectToDict(r, prj, userName);
                return r;
            }
            catch
            {
                // An exception returns r with whatever projects were added before the failure.
                return r;
            }
        }

        public override GTTblProjectGroupDto GetProjectGroup(long id)
        {
            return Cache.TblProjectgroupDto.Find(x => x.IntProjectGroupId == id);
        }

        public override IEnumerable<GTSimpleGroupEntryDto> GetProjectGroupEntriesAsList(long id)
        {
            // Entries from GetProjectGroupMembers get an empty group name and the group id passed
            // in.
            return GetProjectGroupMembers(id).Select(g => g.ToSimpleGroupEntry("", id)).ToList();
        }

        public override List<GTTblProjectGroupDto> GetProjectGroupForProject(long pid)
        {
            try
            {
                // These are project group ids, not project ids. The sequence is not materialized,
                // so Contains enumerates it again for each candidate group.
                var projectIds = Cache.TblProjectrightsDto
                    .Where(x => x.IntProjectId == pid)
                    .Select(x => x.IntProjectGroupId);
                return Cache.TblProjectgroupDto
                    .Where(x => projectIds.Contains(x.IntProjectGroupId))
                    .ToList();
            }
            catch
            {
                return new List<GTTblProjectGroupDto>(0);
            }
        }

        public override IEnumerable<GTProjectGroupingDto> GetProjectGrouping()
        {
            try
            {
                // The property is set to null right before it is read, so the result is whatever
                // its getter returns after that assignment.
                Cache.ProjectGroupingDto = null;
                return Cache.ProjectGroupingDto;
            }
            catch
            {
                return new List<GTProjectGroupingDto>(0);
            }
        }

        public override List<GTTblCustomProjectGroupAssociationDto> GetProjectGroupingAssoc()
        {
            try
            {
                // ToList returns a separate list, so callers can change it without changing
                // Cache's collection.
                return Cache.CustomProjectGroupAssociationDto.ToList();
            }
            catch
            {
                return new List<GTTblCustomProjectGroupAssociationDto>(0);
            }
        }

        public override IEnumerable<GTSimpleGroupDto> GetProjectGroupsAsList()
        {
            // Results from GetProjectGroups are mapped with ToSimpleGroup and returned as a list.
            return GetProjectGroups().Select(g => g.ToSimpleGroup()).ToList();
        }
        #endregion
    }
}
