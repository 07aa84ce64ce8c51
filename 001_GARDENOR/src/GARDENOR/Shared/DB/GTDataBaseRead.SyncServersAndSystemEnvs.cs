/*
 * Answers read queries about users, access rights, sync servers, system environments and user
 * groups by filtering the in-memory lists held on Cache. Many methods catch lookup failures and
 * return an empty object, an empty list or null instead of throwing. GetSystemEnvForComputer and
 * GetSystemEnvForUser resolve a name to its group and then call GetSystemEnv, and
 * GetUserGroupsAsList builds on GetUserGroups. The sync server methods combine per-group usage
 * rows with server rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.DB.Model;

namespace GARDENOR.Shared.DB
{
   
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        #region Public Methods

        /// <summary>
        /// Joins membership rows to usage rows on group id, then joins each usage's UserId to a
        /// right group id. A row is kept when its member is this user or has member id -1, its
        /// usage type is UserRights and its access type is User.
        /// </summary>
        public override IEnumerable<GTRightGroupsDto> GetRightGroupsForUser(string name)
        {
            IEnumerable<GTRightGroupsDto> result;
            try
            {
                var usr = Cache.TblUserDto.First(u => string.Equals(u.TxtUserName, name, StringComparison.OrdinalIgnoreCase));
                // Only the user lookup runs inside the try. The joined query is lazy and runs when
                // the caller enumerates it, so errors raised then are not caught here.
                result = Cache.TblAccessGroupMembersDto.Join(Cache.TblAccessGroupUsageDto, agm => agm.IntGroupId, agu => agu.GroupId, (agm, agu) => new { agm, agu })
    .Join(Cache.TblRightGroupDto, a => a.agu.UserId, rg => rg.IntRightGroupId, (a, rg) => new { a, rg })
    .Where(a => (   a.a.agm.IntMemberId == usr.IntUserId 
                    || a.a.agm.IntMemberId == -1) 
                    && a.a.agu.UsageType == GTAccessGroupType.UserRights 
                    && a.a.agm.AccessType == GTAccessType.User)
    .Select(a => a.rg);
            }
            catch
            {
                // First throws when no user name matches, ignoring case, so an unknown user gets
                // an empty list.
                result = new List<GTRightGroupsDto>(0);
            }

            return result;
        }

        public override GTShadowUserDto GetShadowUser(string sid)
        {
            try
            {
                // The SID match is ordinal and case-sensitive, unlike the user-name matches. A
                // missing SID makes First throw, and a new empty shadow user is returned.
                return Cache.TblShadowUserDto.First(x => string.Equals(x.ObjectSid, sid));
            }
            catch
            {
                return new GTShadowUserDto();
            }
        }

        /// <summary>
        /// Builds one entry per usage row of the group, filled from the matching server. First
        /// throws, uncaught, when a usage points at a server id that is not cached.
        /// </summary>
        public override IEnumerable<GTSyncServerAggregationDto> GetSynchSerForGroup(long id, GTAccessGroupType type)
        {
            var usages = Cache.SyncServerUsageDto
                .Where(x => x.GroupType == type && x.GroupId == id)
                .ToList();

            var aggregations = usages
                .Select(usage => new 
                { 
                    usage, 
                    srv = Cache.TblSyncserverDto.First(x => x.IntId == usage.SyncServerId) 
                }).Select(a => new GTSyncServerAggregationDto
                {
                    IsMain = a.srv.IsMain,
                    TxtServername = a.srv.TxtServername,
                    IntId = a.srv.IntId,
                    DisplayName = a.srv.DisplayName,
                    GroupId = id,
                    Position = a.usage.Position
                })
                .ToList();

            // If no listed server is main, the main server is appended. With no usages it becomes
            // the only entry at position -1. With usages at positions 1 and 2 it is appended third
            // at position 999.
            if (aggregations.Any(x => x.IsMain)) return aggregations;

            // Throws, uncaught, when no cached server is marked main.
            var main = Cache.TblSyncserverDto.First(x => x.IsMain);

            var mainAsAggregation = new GTSyncServerAggregationDto
            {
                IsMain = true,
                TxtServername = main.TxtServername,
                IntId = main.IntId,
                DisplayName = main.DisplayName,
                GroupId = id,
                Position = aggregations.Count == 0 ? -1 : 999
            };
				
            aggregations.Add(mainAsAggregation);
				
            return aggregations;
        }

        public override GTSyncServerDto GetSyncServer(long id)
        {
            try
            {
                // Find yields null for an unknown id, so the result of CreateServer(id) is mapped
                // to a DTO instead.
                return Cache.TblSyncserverDto.Find(x => x.IntId == id) ?? MapTo<GTSyncServer, GTSyncServerDto>(CreateServer(id));
            }
            catch (Exception ex)
            {
                // Any failure is logged, and a DTO mapped from a blank GTSyncServer is returned.
                Logger.Error(ex);
                return MapTo<GTSyncServer, GTSyncServerDto>(new GTSyncServer());
            }
        }

        public override List<GTSyncServerEnvRelationDto> GetSyncServerEnvByEnvId(long intSystemEnvId)
        {
            // Returns an empty list when no relation belongs to the environment.
            return Cache.TblSyncserverenvrelationDto.Where(x => x.Env.IntSystemEnvId == intSystemEnvId).ToList();
        }

        public override IEnumerable<GTSyncServerDto> GetSyncServerNotInGroup(long groupId, GTAccessGroupType groupType)
        {
            List<GTSyncServerUsageDto> usage = Cache.SyncServerUsageDto.Where(x => x.GroupId == groupId && x.GroupType == groupType).ToList();
            List<long> used = usage.Select(x => x.SyncServerId).ToList();
            // The filter is lazy, so it reads the cache list when the caller enumerates it.
            IEnumerable<GTSyncServerDto> result = Cache.TblSyncserverDto.Where(x => !used.Contains(x.IntId));
            return result;
        }

        public override GTSyncServerEnvRelationDto GetSyncServerRelation(long intId, long intSystemEnvId)
        {
            // Both the environment id and the server id must match. A miss gives a blank relation,
            // never null.
            GTSyncServerEnvRelationDto result = Cache.TblSyncserverenvrelationDto.FirstOrDefault(x => x.Env.IntSystemEnvId == intSystemEnvId && x.SyncServer.IntId == intId) ?? new GTSyncServerEnvRelationDto();
            return result;
        }

        public override List<GTSyncServerDto> GetSyncServers()
        {
            try
            {
                List<GTSyncServerDto> results = new List<GTSyncServerDto>();
				
				// The first server's TxtPath may hold several paths separated by ';'. Each path
				// becomes its own copy of that server, and copies of the remaining servers follow.
				// For example, "a;b" on the first server plus one other server gives three
				// entries.
				GTSyncServerDto first = Cache.TblSyncserverDto.First();
                // An empty server list makes First throw, which lands in the outer catch. A null
                // TxtPath adds nothing.
                results.AddRange(Cache.TblSyncserverDto.First()?.TxtPath?.Split(';')
                                     .Select(server => new GTSyncServerDto(first) {TxtPath = server}) ?? new List<GTSyncServerDto>());
                try
                {
                    // If copying the remaining servers fails, the empty catch keeps only the
                    // entries built from the first server.
                    results.AddRange(Cache.TblSyncserverDto.Skip(1).Select(s => new GTSyncServerDto(s) {TxtServername = s.TxtServername}));
                }
                catch
                {
                }

                // Every entry, including the copies made from other servers, takes its Active,
                // CheckSumValidate and SyncType from the first server.
                GTSyncServerDto def = Cache.TblSyncserverDto.First();
                foreach (GTSyncServerDto r in results)
                {
                    r.Active = def.Active;
                    r.CheckSumValidate = def.CheckSumValidate;
                    r.SyncType = def.SyncType;
                }

                return results;
            }
            catch
            {
                // Returns the cache's own list object rather than copies.
                return Cache.TblSyncserverDto;
            }
        }

        public override List<GTTblSystemEnvDto> GetSysEnvs()
        {
            // Hands out the cached list itself.
            return Cache.TblSystemenvDto;
        }

        public override GTTblSystemEnvDto GetSystemEnv(long id)
        {
            // Find returns null when no environment has this id.
            return Cache.TblSystemenvDto.Find(x => x.IntSystemEnvId == id);
        }

        public override GTTblSystemEnvDto GetSystemEnvForComputer(string machineName)
        {
            GTTblComputerDto cmp =  Cache.TblComputerDto.FirstOrDefault(x => string.Equals(x.TxtComputerName, machineName, StringComparison.OrdinalIgnoreCase));
            if (cmp == null) return null;
            // Returns null when the computer's group is missing or its IntSystemEnvId is null,
            // because the pattern only binds a non-null value.
            return Cache.TblComputergroupDto.Find(x => x.IntComputerGroupId == cmp.IntComputerGroupId)?.IntSystemEnvId is not { } id
                ? null
                : GetSystemEnv(id);
        }

        public override GTTblSystemEnvDto GetSystemEnvForUser(string userName)
        {
            GTTblUserDto usr = Cache.TblUserDto.FirstOrDefault(x => string.Equals(x.TxtUserName, userName, StringComparison.OrdinalIgnoreCase));
            if (usr == null) return null;
            // Same chain as for computers: user, then user group, then environment. Each missing
            // link gives null.
            return Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == usr.IntUserGroupId)?.IntSystemEnvId is not { } id
                ? null
                : GetSystemEnv(id);
        }

        public override GTUnitDto GetUnitGroup(long configGroupId)
        {
            try
            {
                // Find returns null when no unit has this id.
                return Cache.TblUnitDto.Find(x => x.IntId == configGroupId);
            }
            catch
            {
                return null;
            }
        }

        public override GTTblUserDto GetUserById(long userId)
        {
            try
            {
                return Cache.TblUserDto.Find(x => x.IntUserId == userId);
            }
            catch
            {
                return null;
            }
        }

        public override GTTblUserDto GetUserByName(string userName)
        {
            try
            {
                // First throws for an unknown name, and the catch turns that into null, the same
                // result FirstOrDefault would give.
                GTTblUserDto result = Cache.TblUserDto.First(x => string.Equals(x.TxtUserName, userName, StringComparison.OrdinalIgnoreCase));
                return result;
            }
            catch
            {
                return null;
            }
        }

        public override GTTblUserGroupDto GetUserGroup(long id)
        {
            // Unknown ids get a blank group rather than null, unlike GetUserGroupForCurrentUser.
            return Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == id) ?? new GTTblUserGroupDto();
        }

        public override GTTblUserGroupDto GetUserGroupForCurrentUser()
        {
            try
            {
                // Matches the account name of the running process. It returns null if that user is
                // not cached and also when the user's group is not found.
                GTTblUserDto usr = Cache.TblUserDto.First(x => string.Equals(x.TxtUserName, Environment.UserName, StringComparison.OrdinalIgnoreCase));
                GTTblUserGroupDto result = Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == usr.IntUserGroupId);
                return result;
            }
            catch
            {
                return null;
            }
        }

        public override IEnumerable<GTTblUserGroupDto> GetUserGroups()
        {
            return Cache.TblUsergroupDto;
        }

        public override IEnumerable<GTSimpleGroupDto> GetUserGroupsAsList()
        {
            // The list is built at once, so it holds a copy taken at call time instead of reading
            // the cache later.
            return GetUserGroups().Select(g => g.ToSimpleGroup()).ToList();
        }

        public override IEnumerable<GTSimpleGroupEntryDto> GetUserGroupsEntriesAsList(long id)
        {
            // A missing group gives an empty name. Each entry from GetUserGroupsEntries is
            // converted with that name and the id.
            var groupName = Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == id)?.TxtUserGroupName ?? "";
            return GetUserGroupsEntries(id).Select(g => g.ToSimpleGroupEntry(groupName, id));
        }

        #endregion
    }
}
