/*
 * Resolves right-to-right-group associations granted through access groups, for a named user, a
 * named computer, or LDAP queries. Each method joins cached access-group members to group usages
 * and then to association rows. It keeps only usages of type UserRights and members of the
 * matching access type. Exceptions raised inside the try produce an empty list instead of
 * propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;

namespace GARDENOR.Shared.DB
{
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        /// <summary>
        /// A user row matches when its stored name equals userName ignoring case, or when the
        /// stored name, anchored with ^ and $, matches as a regex; e.g. stored "adm.*" matches
        /// "admin", though the regex branch is case-sensitive.
        /// </summary>
        public override IEnumerable<GTRightRightGroupAssociationDto> GetUserRights(string userName)
        {
            IEnumerable<GTRightRightGroupAssociationDto> rrs;
            try
            {
                // The query is run here, so errors raised while matching are handled
                // in this method.
                rrs = (from u in Cache.TblUserDto
                       join agm in Cache.TblAccessGroupMembersDto on u.IntUserId equals agm.IntMemberId
                       join agu in Cache.TblAccessGroupUsageDto on agm.IntGroupId equals agu.GroupId
                       join rrg in Cache.TblRightRightGroupAssociationDto on agu.UserId equals rrg.IntRightGroupId
                       where
                       agu.UsageType == GTAccessGroupType.UserRights &&
                       agm.AccessType == GTAccessType.User &&
                       (string.Equals(u.TxtUserName, userName, StringComparison.OrdinalIgnoreCase) ||
                        new System.Text.RegularExpressions.Regex("^" + u.TxtUserName + "$").Matches(userName).Count > 0 )
                            select rrg).ToList();
            }
            catch
            {
                // Reached, for instance, when a stored name is not a valid regex pattern; the
                // whole call then returns no rights, not just fewer rows.
                rrs = new List<GTRightRightGroupAssociationDto>(0);
            }
            return rrs;
        }

        /// <summary>
        /// Uses the same equality-or-anchored-regex matching as GetUserRights, applied to computer
        /// names and to members of access type Computer.
        /// </summary>
        public override IEnumerable<GTRightRightGroupAssociationDto> GetUserRightsForComputer(string name)
        {
            IEnumerable<GTRightRightGroupAssociationDto> rrs;
            try
            {
                rrs = (from c in Cache.TblComputerDto
                       join agm in Cache.TblAccessGroupMembersDto on c.IntComputerId equals agm.IntMemberId
                       join agu in Cache.TblAccessGroupUsageDto on agm.IntGroupId equals agu.GroupId
                       join rrg in Cache.TblRightRightGroupAssociationDto on agu.UserId equals rrg.IntRightGroupId
                       where
                           (string.Equals(c.TxtComputerName, name, StringComparison.OrdinalIgnoreCase)
                            || new System.Text.RegularExpressions.Regex("^" + c.TxtComputerName + "$").Matches(name).Count > 0)
                            && agu.UsageType == GTAccessGroupType.UserRights &&
                            agm.AccessType == GTAccessType.Computer
                            select rrg).ToList();
            }
            catch
            {
                rrs = new List<GTRightRightGroupAssociationDto>(0);
            }
            return rrs;
        }


        /// <summary>
        /// Takes no name: every LDAP query member whose query IsValidLdapGroup accepts contributes
        /// its associations.
        /// </summary>
        public override IEnumerable<GTRightRightGroupAssociationDto> GetUserRightsForLdap()
        {
            IEnumerable<GTRightRightGroupAssociationDto> rrs;
            try
            {
                // With no ToList, the result is a deferred query, so the joins and
                // IsValidLdapGroup run each time the caller enumerates it rather than inside this
                // try.
                rrs = (from l in Cache.TblLdapQueryDto
                       join agm in Cache.TblAccessGroupMembersDto on l.IntId equals agm.IntMemberId
                       join agu in Cache.TblAccessGroupUsageDto on agm.IntGroupId equals agu.GroupId
                       join rrg in Cache.TblRightRightGroupAssociationDto on agu.UserId equals rrg.IntRightGroupId
                       where
                           agu.UsageType == GTAccessGroupType.UserRights &&
                           agm.AccessType == GTAccessType.Ldap &&
                           GTConfigDb.Instance.IsValidLdapGroup(l.Query)
                            select rrg);
            }
            catch
            {
                rrs = new List<GTRightRightGroupAssociationDto>(0);
            }
            return rrs;
        }
    }
}
