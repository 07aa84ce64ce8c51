using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using NLog;
using Shared.DB.Enums;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Enums.SUT;

using TreeviewUnitItem = Shared.DB.DTO.GTTreeViewUnitItemDto;

// ReSharper disable once CheckNamespace
namespace GARDENOR.Shared.DB
{
	/// <summary>
	/// The data base.
	/// </summary>
	public abstract partial class GTDataBaseRead
	{


            //Liefert die Groups aller vorhandenen User, die in der usergroup nicht enthalten sind (wird für den Usertree der Rightgroups verwendet)
		public override IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInRightGroupAsList(GTRightGroupsDto group)
		{
			var returnList = new List<GTSimpleGroupEntryDto>();
			try
			{
                // A row with user id -1 in this group means the "everybody" entry is already
                // assigned, so it is offered only when no such row exists.
                if (!Cache.TblUserRightGroupAssociationDto.Any(x => x.IntRightGroupId == @group.IntRightGroupId && x.IntUserId == -1))
                {
                    returnList.Add(GenerateEverybody().ToSimpleGroupEntry(group.TxtRightGroupName, group.IntRightGroupId));
                }
				// The inner id list is rebuilt for every user, so cost grows with users times
				// associations of the group. A user with no association row is included.
				returnList.AddRange(Cache.TblUserDto.Where(x => !Cache.TblUserRightGroupAssociationDto.Where(y => y.IntRightGroupId == @group.IntRightGroupId).Select(z => z.IntUserId).Contains(x.IntUserId)).Select(g => g.ToSimpleGroupEntry(@group.TxtRightGroupName, @group.IntRightGroupId)).ToList());

				// On any exception the partial list is dropped and an empty list is returned
				// instead.
				return returnList.ToList();
			}
			catch
			{
				return new List<GTSimpleGroupEntryDto>(0);
			}
		}

		// users not in unit
		public override IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInUnitAsList()
		{
			var returnList = new List<GTSimpleGroupEntryDto>();
			try
			{
				// Group name and id are fixed here because these entries belong to no particular
				// unit; the "everybody" entry always comes first.
				returnList.Add(GenerateEverybody().ToSimpleGroupEntry("test", -1));
				returnList.AddRange(Cache.TblUserDto.Select(g => g.ToSimpleGroupEntry("test", -1)).ToList());
				return returnList.ToList();
			}
			catch
			{
				return new List<GTSimpleGroupEntryDto>(0);
			}
		}

		public override IEnumerable<string> GetChildTypes(long id)
		{
			try
			{
				// The id is not used, so every unit type in the cache is returned, sorted and
				// without duplicates. The query is deferred, so a failure while enumerating
				// escapes this catch.
				return Cache.TblUnitDto.Select(x => x.UnitTyp).OrderBy(x => x).Distinct();
			}
			catch
			{
				return new List<string>(0);
			}
		}

		/// <summary>
		/// Diese Methode ruft die Einheit (Achtung!: Nicht die dazwischenliegenden mehrfachen Einheiten!) ab.
		/// Damit muss mit dieser Methode gearbeitet werden wenn es darum geht einfache Einheiten auszulesen.
		/// </summary>
		/// <param name="ancestorId"></param>
		/// <param name="level"></param>
		/// <returns></returns>
		public override TreeviewUnitItem GetChildUnit(long ancestorId, long level)
		{
			GTUnitDto unit;
			TreeviewUnitItem retValue;
			try
			{
				// First throws when the aggregation id or a unit visible to the user is missing;
				// the catch then yields null, which callers must handle.
				var item = Cache.MultiUnitAggregationDto.First(x => x.IntId == ancestorId);
				unit = Cache.TblUnitDto
						.First(x => x.IntId == item.UnitId && x.UserIsInGroup());
				// Level is written onto the cached unit object itself, so the value stays for
				// later readers of that object.
				unit.Level = Convert.ToInt32(level);

				retValue = new TreeviewUnitItem()
				{
					Unit = unit,
					IntId = item.IntId,
					AncestorId = item.AncestorId
				};
			}
			catch
			{
				retValue = null; // bis evt. auf Weiteres auf die Regelung wo die NullReferenceException im TreeView geworfen wird
			}
			return retValue;
		}

		/// <summary>
		/// Diese Methode ruft die direkt dazwischenliegenden Einheiten ab. Auch hier werden die Einheiten zurückgegeben.
		/// Jedoch handelt es sich hier ausschließlich um sogenannte mehrfache Einheiten.
		/// Mithilfe dieser Methode können also hierarchische Strukturen erstellt werden die nur mehrfache Einheiten enthalten.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public override IEnumerable<TreeviewUnitItem> GetChildUnits(long id)
		{
			try
			{
				var retValue = new List<TreeviewUnitItem>();

				// Only direct children of the given ancestor are listed, not deeper descendants.
				var query = Cache.MultiUnitAggregationDto.Where(x => x.AncestorId == id);

				foreach (var child in query)
				{
					// A child whose unit is missing from the cache is skipped on its own without
					// aborting the rest of the list.
					try
					{
						retValue.Add(new TreeviewUnitItem
						{
							IntId = child.IntId,
							AncestorId = child.AncestorId,
							Unit = Cache.TblUnitDto.First(x => x.IntId == child.UnitId /* Computerabfrage unnötig da macht Mehfachunit sowieso keinen Sinn */)
						});
					}
					catch
					{ }
				}

				return retValue;
			}
			catch
			{
				return new List<TreeviewUnitItem>(0);
			}
		}

        public override IEnumerable<string> GetComputerForProject(long intProjectId, GTProjectType prjType)
        {
            // Without a database context no computers are reported, even though the query itself
            // reads only the cache.
            if (Entities == null) return new List<string>(0);
            // Chain: project right to access group usage (project group id matched against the
            // usage UserId), then to group members, then to computers; only active project rights
            // of the given type with computer members count. A computer reachable through several
            // groups appears once per path.
            return Cache.TblProjectrightsDto
                .Join(
                    Cache.TblAccessGroupUsageDto,
                    pr => (long?)pr.IntProjectGroupId,
                    agu => agu.UserId,
                    (pr, agu) => new { pr, agu })
                .Join(
                    Cache.TblAccessGroupMembersDto,
                    a => a.agu.GroupId,
                    agm => agm.IntGroupId,
                    (a, agm) => new { a, agm })
                .Join(
                    Cache.TblComputerDto,
                    a => a.agm.IntMemberId,
                    c => (long?)c.IntComputerId,
                    (a, c) => new { a, c })
                .Where(a =>
                    a.a.a.agu.UsageType == GTAccessGroupType.ProjectRights &&
                    a.a.agm.AccessType == GTAccessType.Computer &&
                    a.a.a.pr.IntProjectId == intProjectId &&
                    a.a.a.pr.IntStatus == GTYesNo.Yes &&
                    a.a.a.pr.ProjectType == prjType)
                .Select(a => a.c.TxtComputerName);
        }

        public override IEnumerable<GTTblComputerDto> GetComputerForUnit(long unitId)
        {
            try
            {
                // Deferred query: exceptions raised while enumerating happen after return and are
                // not caught here. The unit id is matched against the usage UserId column.
                return Cache.TblAccessGroupUsageDto
                .Join(
                    Cache.TblAccessGroupMembersDto,
                    agu => agu.GroupId,
                    agm => agm.IntGroupId,
                    (agu, agm) => new { agu, agm })
                .Join(
                    Cache.TblComputerDto,
                    a => a.agm.IntMemberId,
                    c => (long?)c.IntComputerId,
                    (a, c) => new { a, c })
                .Where(a => a.a.agu.UserId == unitId
                         && a.a.agu.UsageType == GTAccessGroupType.Unit
                         && a.a.agm.AccessType == GTAccessType.Computer)
                .Select(a => a.c);
            }
            catch
            {
                return new List<GTTblComputerDto>(0);
            }
        }

        /// <summary>
        /// Gets computer group based on unique identifier
        /// </summary>
        /// <param name="id">Unique identifier for computer group</param>
        /// <returns>Computer group if found, empty object otherwise</returns>
        public override GTTblComputergroupDto GetComputerGroup(long id)
        {
            // A missing group gives a new empty object, never null.
            return Cache.TblComputergroupDto.Find(x => x.IntComputerGroupId == id) ?? new GTTblComputergroupDto();
        }

		/// <summary>
		/// Returns computergroup for current computer
		/// </summary>
		/// <returns>Computergroup if successful, otherwise null (Gruppe ist der Gruppenname, Unit ist Kind der Gruppe)</returns>
		public override GTTblComputergroupDto GetComputerGroupForCurrentMachine()
		{
			try
				{
                    // The machine name is compared case-insensitively; null names count as empty.
                    // If no computer matches, First throws and null is returned.
                    var cmp = Cache.TblComputerDto.First(x => string.Equals(x?.TxtComputerName ?? string.Empty, Environment.MachineName, StringComparison.OrdinalIgnoreCase));
					return Cache.TblComputergroupDto.Find(x => x.IntComputerGroupId == cmp.IntComputerGroupId);

				}
			catch
				{
					return null;
				}
		}

		/// <summary>
		/// Get all computer groups
		/// </summary>
		/// <returns>All computer groups as list, empty list if not found</returns>
		public override IEnumerable<GTSimpleGroupDto> GetComputerGroupsAsList()
		{
			return GetComputerGroups().Select(g => g.ToSimpleGroup()).ToList();
		}

		/// <summary>
		/// Get entries from a certain computer group
		/// </summary>
		/// <param name="id">Unique identifier for computer group</param>
		/// <returns>Computer group entry as list, empty list if not found</returns>
		public override IEnumerable<GTSimpleGroupEntryDto> GetComputerGroupsEntriesAsList(long id)
		{
			// An unknown id leaves the group name empty while the entries are still looked up.
			var groupName = Cache.TblComputergroupDto.Find(x => x.IntComputerGroupId == id)?.TxtComputerGroupName ?? "";
			return GetComputerGroupsEntries(id).Select(g => g.ToSimpleGroupEntry(groupName, id)).ToList();
		}
	}
}
