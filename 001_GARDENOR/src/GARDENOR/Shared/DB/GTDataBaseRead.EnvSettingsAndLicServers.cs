/*
 * Reads configuration groups, license servers, environment settings, rights and LDAP queries out
 * of the in-memory tables on Cache by filtering and joining them. Most lookups turn a missing row
 * or an exception into null, an empty collection or a default DTO instead of throwing. Several
 * methods return deferred LINQ queries, so their filtering runs only when the caller enumerates,
 * outside any surrounding try/catch.
 */
using Shared.ViewModel;

using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;

using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.DB;
public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
{
	public override IEnumerable<GTConfigGroup> GetConfigGroups()
	{
		try
		{
			// Units come first, then computer groups, then user groups, each block sorted by name
			// on its own, so the whole list is not sorted. A missing environment id becomes -1,
			// and only units carry a type and a config path.
			List<GTConfigGroup> cg = Cache.TblUnitDto.Select(unit => new GTConfigGroup(unit.IntId, unit.TxtUnitName, unit.UnitTyp, unit.IntSysEnvId ?? -1L, GTConfigType.Unit, unit.BlnLocked == GTYesNo.Yes, unit.TxtConfigPath)).OrderBy(x => x.Name).ToList();
			cg.AddRange(Cache.TblComputergroupDto.Select(computerGroup => new GTConfigGroup(computerGroup.IntComputerGroupId, computerGroup.TxtComputerGroupName, string.Empty, computerGroup.IntSystemEnvId ?? -1L, GTConfigType.Computer, computerGroup.BlnLocked == GTYesNo.Yes, null)).OrderBy(x => x.Name));
			cg.AddRange(Cache.TblUsergroupDto.Select(computerGroup => new GTConfigGroup(computerGroup.IntUserGroupId, computerGroup.TxtUserGroupName, string.Empty, computerGroup.IntSystemEnvId ?? -1L, GTConfigType.User, computerGroup.BlnLocked == GTYesNo.Yes, null)).OrderBy(x => x.Name));
			return cg;
		}
		catch (Exception e)
		{
			Logger.Debug(e);
			return Array.Empty<GTConfigGroup>();
		}
	}

	public override GARDENORLicServerDto GetCurrentLicServers()
	{
		// Resolution order: the current user's group environment, then the current machine's group
		// environment, then environment id 1, then a new empty DTO. A user group whose environment
		// has no license server row falls through to the machine check.
		GTTblUserGroupDto? userGroup = GetUserGroupForCurrentUser();
		if (userGroup is not null && userGroup.IntSystemEnvId.HasValue)
		{
			GARDENORLicServerDto? envLs = GetGardenorLicServer(userGroup.IntSystemEnvId.Value);
			if (envLs is not null)
			{
				return envLs;
			}
		}
		GTTblComputergroupDto? computerGroup = GetComputerGroupForCurrentMachine();
		if (computerGroup is null || !computerGroup.IntSystemEnvId.HasValue)
		{
			// With no computer group, or one without an environment, the machine step is skipped
			// and the chain goes straight to environment id 1.
			return GetGardenorLicServer(1) ?? new GARDENORLicServerDto();
		}
		GARDENORLicServerDto? envLsCmp = GetGardenorLicServer(computerGroup.IntSystemEnvId.Value);
		return envLsCmp ?? (GetGardenorLicServer(1) ?? new GARDENORLicServerDto());
	}

	public override IEnumerable<GTTblSystemEnvAddDto> GetEnvSettings(long systemEnvId)
		=> Cache.TblSystemenvaddDto.Where(x => x.IntSystemEnvId == systemEnvId);

	public override IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForComputer(string machineName)
	{
		// Machine names match exactly and case-sensitively, unlike the case-insensitive user-name
		// match in GetEnvSettingsForUser.
		GTTblComputerDto? cmp = Cache.TblComputerDto.FirstOrDefault(x => x.TxtComputerName == machineName);
		if (cmp is null)
		{
			return new List<GTTblSystemEnvAddDto>(0);
		}

		// This is null when the computer's group row is absent or has no environment, and both
		// cases yield an empty list.
		long? systemEnvId = Cache.TblComputergroupDto.Find(x => x.IntComputerGroupId == cmp.IntComputerGroupId)?.IntSystemEnvId;

		return systemEnvId.HasValue
			? Cache.TblSystemenvaddDto.Where(x => x.IntSystemEnvId == systemEnvId.Value)
			: new List<GTTblSystemEnvAddDto>(0);
	}

	/// <summary>
	/// The join uses the unit's nullable environment id. Enumerable.Join skips null keys, so a unit
	/// without an environment yields nothing. For example, unit 5 with environment 3 returns every
	/// settings row of environment 3.
	/// </summary>
	public override IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForUnit(long currentUnitIntId)
		=> Cache.TblUnitDto
				.Join(Cache.TblSystemenvaddDto, u => u.IntSysEnvId, env => env.IntSystemEnvId, (u, env) => new { u, env })
				.Where(a => a.u.IntId == currentUnitIntId)
				.Select(a => a.env);

	public override IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForUser(string userName)
	{
		GTTblUserDto? usr = Cache.TblUserDto.FirstOrDefault(x => string.Equals(x.TxtUserName, userName, StringComparison.OrdinalIgnoreCase));
		if (usr is null)
		{
			return new List<GTTblSystemEnvAddDto>(0);
		}

		long? systemEnvId = Cache.TblUsergroupDto.Find(x => x.IntUserGroupId == usr.IntUserGroupId)?.IntSystemEnvId;

		return systemEnvId.HasValue
			? Cache.TblSystemenvaddDto.Where(x => x.IntSystemEnvId == systemEnvId.Value)
			: new List<GTTblSystemEnvAddDto>(0);
	}

	public override IEnumerable<GTRightRightGroupAssociationDto> GetEverybodyRights()
	{
		try
		{
			// The chain goes from member rows with IntMemberId -1, to usages of their group, to
			// rights associations whose right group id equals the usage's UserId. Only UserRights
			// usages count.
			return Cache.TblAccessGroupMembersDto
				.Join(Cache.TblAccessGroupUsageDto, agm => agm.IntGroupId, agu => agu.GroupId, (agm, agu) => new { agm, agu })
				.Join(Cache.TblRightRightGroupAssociationDto, a => a.agu.UserId, rrg => new long?(rrg.IntRightGroupId), (a, rrg) => new { a, rrg })
				.Where(a => a.a.agu.UsageType == GTAccessGroupType.UserRights && a.a.agm.IntMemberId == -1)
				.Select(a => a.rrg);
		}
		catch
		{
			return new List<GTRightRightGroupAssociationDto>();
		}
	}

	public override GTFreeStyleProjectDto? GetFreeStyleProjectById(long id)
	{
		try
		{
			// First throws when no project has the id, and the catch turns that into null.
			return Cache.TblFreeStyleProjectDto.First(x => x.IntId == id);
		}
		catch
		{
			return null;
		}
	}

	public override List<GTFreeStyleProjectDto> GetFreeStyleProjects()
		=> Cache.TblFreeStyleProjectDto;

	public override List<global::Shared.DB.Model.GTTblCustomProjectGroupAssociationDto> GetGroupsForGrouping(long id, int projectType)
	{
		try
		{
			// The stored project type enum is cast to int before it is compared with projectType.
			return Cache.CustomProjectGroupAssociationDto.Where(x => x.PrjId == id && (int)x.PrjType == projectType).ToList();
		}
		catch
		{
			return new List<global::Shared.DB.Model.GTTblCustomProjectGroupAssociationDto>(0);
		}
	}

	public override GARDENORLicServerDto? GetGardenorLicServer(long envId)
	{
		try
		{
			// First throws when the environment has no license server, so callers receive null and
			// apply their own fallback.
			return Cache.TblGardenorLicServerDto.First(x => x.SystemEnvId == envId);
		}
		catch
		{
			return null;
		}
	}

	public override IEnumerable<string> GetLdapForUnit(long unitId)
	{
		try
		{
			// The join links Unit usages for unitId to their group's Ldap members and returns each
			// matching query text. A query reached through several groups appears once per group.
			return Cache.TblAccessGroupUsageDto
				.Join(Cache.TblAccessGroupMembersDto, agu => agu.GroupId, agm => agm.IntGroupId, (agu, agm) => new { agu, agm })
				.Join(Cache.TblLdapQueryDto, a => a.agm.IntMemberId, lq => new long?(lq.IntId), (a, lq) => new { a, lq })
				.Where(a => a.a.agu.UserId == unitId && a.a.agu.UsageType == GTAccessGroupType.Unit && a.a.agm.AccessType == GTAccessType.Ldap)
				.Select(a => a.lq.Query);
		}
		catch
		{
			return new List<string>(0);
		}
	}

	public override IEnumerable<GTLdapQueryDto> GetLdapQueries(long groupId)
	{
		try
		{
			// Both steps are materialised with ToList, so any error during filtering is caught
			// here and yields an empty list.
			List<long?> memberIds = Cache.TblAccessGroupMembersDto.Where(x => x.IntGroupId == groupId && x.AccessType == GTAccessType.Ldap).Select(x => x.IntMemberId).ToList();
			return Cache.TblLdapQueryDto.Where(x => memberIds.Contains(x.IntId)).ToList();
		}
		catch
		{
			return new List<GTLdapQueryDto>(0);
		}
	}
}
