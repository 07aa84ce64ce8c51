/*
 * Looks up users and groups from the cached tables (`Cache`). A project's users come from project
 * rights, which are linked through access-group usage and group membership to user records. A
 * unit's users are found the same way. A unit can also get a synthetic "everybody" entry when a
 * group grants access to member id -1. The other members answer quick yes/no questions about LDAP
 * queries and username clashes, or file projects into lists by key. None of the methods keep state
 * between calls; each reads `Cache` directly.
 */
using GARDENOR.Shared.DB.DTO;
using System.Collections.Generic;
using System.Linq;
using GTProjectType = GARDENOR.Shared.DApp.Generic.GTProjectType;
using SUT = Shared.Enums.SUT;
using GTAccessGroupType = Shared.DB.Enums.GTAccessGroupType;
using GTAccessType = Shared.DB.Enums.GTAccessType;

namespace GARDENOR.Shared.DB
{
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        /// <summary>
        /// Gets All Users for a Project
        /// </summary>
        /// <param name="intProjectId"></param>
        /// <returns></returns>
        public override IEnumerable<string> GetUsersForProject(long intProjectId, GTProjectType prjType)
        {
            // With no `Entities`, an empty list comes back and `Cache` is never read.
            if (this.Entities == null)
                return new List<string>();

            // Each project-rights row's `IntProjectGroupId` is matched against usage `UserId`. The
            // matching groups' members are then matched to users by `IntMemberId`. The result is a
            // deferred query, so it runs each time the caller enumerates it. Names are not
            // deduplicated, so a user in two qualifying groups appears twice.
            return this.Cache.TblProjectrightsDto
                .Join(this.Cache.TblAccessGroupUsageDto,
                    pr => pr.IntProjectGroupId,
                    agu => agu.UserId,
                    (pr, agu) => new { pr, agu }
                )
                .Join(this.Cache.TblAccessGroupMembersDto,
                    a => a.agu.GroupId,
                    agm => agm.IntGroupId,
                    (a, agm) => new { a, agm }
                )
                .Join(this.Cache.TblUserDto,
                    a => a.agm.IntMemberId,
                    u => (long?)u.IntUserId,
                    (a, u) => new { a, u }
                )
                .Where(a => a.a.a.agu.UsageType == GTAccessGroupType.ProjectRights
                         && a.a.agm.AccessType == GTAccessType.User
                         && a.a.a.pr.IntProjectId == intProjectId
                         && a.a.a.pr.IntStatus == SUT.GTYesNo.Yes
                         && a.a.a.pr.ProjectType == prjType
                )
                .Select(a => a.u.TxtUserName.ToLower());
        }

        public override List<GTTblUserDto> GetUsersForProjectGroup(GTTblProjectGroupDto group)
        {
            try
            {
                // `userIds` is itself deferred, so `Contains` re-scans the group details for every
                // user checked by `ToList`.
                var userIds = Cache.TblProjectgroupdetailsDto.Where(x => x.IntProjectGroupId == group.IntProjectGroupId).Select(x => x.IntUserId);
                var result = Cache.TblUserDto.Where(x => userIds.Contains(x.IntUserId)).ToList();
                return result;
            }
            catch
            {
                // Any exception while building the list gives an empty list instead of an error.
                return new List<GTTblUserDto>(0);
            }
        }

        #region Users

        /// <summary>
        /// Gets a List of Users that have Rights on the given Unit
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public override IEnumerable<GTTblUserDto> GetUsersForUnit(long unitId)
        {
            // Each lookup below has its own try block, so a failure in the "everybody" check does
            // not stop the explicit users from being added.
            var allUsers = new List<GTTblUserDto>();

            try
            {
                // A member id of -1 with access type `User` stands for everyone. It has no real
                // user row, so it is checked apart from the join below.
                var anybody = Cache.TblAccessGroupUsageDto
                    .Join(Cache.TblAccessGroupMembersDto,
                        agu => agu.GroupId,
                        agm => agm.IntGroupId,
                        (agu, agm) => new { agu, agm }
                    )
                    .Where(a => a.agu.UserId == unitId
                             && a.agu.UsageType == GTAccessGroupType.Unit
                             && a.agm.AccessType == GTAccessType.User
                             && a.agm.IntMemberId == -1L
                    )
                    .Select(a => a.agm);

                // When the "everybody" entry is present it is always the first element.
                if (anybody.Any())
                    allUsers.Add(GenerateEverybody());
            }
            catch
            {
            }

            try
            {
                // These are the same usage-to-member joins, narrowed to members that resolve to a
                // user row. A user reachable through several unit groups is added once per group.
                allUsers.AddRange(
                    Cache.TblAccessGroupUsageDto
                    .Join(Cache.TblAccessGroupMembersDto,
                        agu => agu.GroupId,
                        agm => agm.IntGroupId,
                        (agu, agm) => new { agu, agm }
                    )
                    .Join(Cache.TblUserDto,
                        a => a.agm.IntMemberId,
                        u => (long?)u.IntUserId,
                        (a, u) => new { a, u }
                    )
                    .Where(a => a.a.agu.UserId == unitId
                             && a.a.agu.UsageType == GTAccessGroupType.Unit
                             && a.a.agm.AccessType == GTAccessType.User
                    )
                    .Select(a => a.u)
                );
            }
            catch
            {
            }

            return allUsers;
        }

        /// <summary>
        /// Fast check if there exist Ldap queries
        ///
        /// used for example to avoid unnessery polling
        /// </summary>
        /// <returns></returns>
        public override bool HasLdapQueries()
        {
            // A single element is enough to answer, so the whole table is never scanned or
            // counted.
            return this.Cache.TblLdapQueryDto.Any();
        }

        public override bool UsernameExists(long ownId, string name)
        {
            // The comparison is exact, with no case folding. Excluding `ownId` lets a user keep
            // their own current name.
            return this.Cache.TblUserDto.Any(x => x.TxtUserName == name && x.IntUserId != ownId);
        }

        #endregion Users

        /// <summary>
        /// The first project filed under a key creates that key's list, so callers need not add
        /// keys beforehand.
        /// </summary>
        private static void AddPrjToDict(IDictionary<string, List<GTCreoProjectDto>> filteredPrjs, string key, GTCreoProjectDto prj)
        {
            if (!filteredPrjs.ContainsKey(key))
                filteredPrjs.Add(key, new List<GTCreoProjectDto>());
            filteredPrjs[key].Add(prj);
        }
    }
}
