using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.DB.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.DB
{
    public abstract partial class GTDataBaseRead : GTDataBaseCacheQuery
    {
        /// <summary>
        /// Gets all entries for a group
        /// </summary>
        /// <param name="groupId">The group id</param>
        /// <returns>The simple groups</returns>
        public override IEnumerable<GTSimpleProjectDto> GetProjectGroupsEntriesAsList(long groupId)
        {
            // Creo entries are added before FreeStyle entries, each in cache order; -1 is not used
            // here, the real group id is passed to every entry.
            List<GTSimpleProjectDto> retList = new List<GTSimpleProjectDto>();

            // Read creo projects
            foreach (long? prjId in Cache.TblProjectrightsDto.Where(x => x.IntProjectGroupId == groupId && x.ProjectType == GTProjectType.Creo).Select(p => p.IntProjectId))
            {
                try
                {
                    // Find returns null when the project is missing from the cache, so
                    // ToSimpleProject throws and control moves to the catch, which removes the
                    // stale Creo access entries for that id.
                    retList.Add(Cache.TblProjectDto.Find(obj => obj.IntProjectId == prjId).ToSimpleProject("", groupId));
                }
                catch
                {
                    try
                    {
                        // The removal is queued against the database, while the cache is left
                        // unchanged, so the same stale id is met again on the next call until the
                        // cache reloads.
                        Entities.TblProjectrights
                            .RemoveRange(Entities.TblProjectrights.Where(x => x.IntProjectId == prjId &&
                                                                              x.ProjectType == (int)GTProjectType.Creo));
                    }
                    catch
                    {
                        // Silent catch
                    }
                    // SaveChanges runs once per missing project, even when RemoveRange threw and
                    // nothing was queued.
                    Entities.SaveChanges();
                }
            }

            // read freeStyle projects
            foreach (long? prjId in Cache.TblProjectrightsDto.Where(x => x.IntProjectGroupId == groupId && x.ProjectType == GTProjectType.FreeStyle).Select(p => p.IntProjectId))
            {
                try
                {
                    // A missing FreeStyle project makes ToSimpleProject throw on null, which sends
                    // control to the cleanup below; the Creo and FreeStyle entries are separated
                    // by ProjectType because their ids come from different tables.
                    retList.Add(Cache.TblFreeStyleProjectDto.Find(obj => obj.IntId == prjId).ToSimpleProject("", groupId));
                }
                catch
                {
                    try
                    {
                        Entities.TblProjectrights
                            .RemoveRange(Entities.TblProjectrights.Where(x => x.IntProjectId == prjId &&
                                                                              x.ProjectType == (int)GTProjectType.FreeStyle));
                    }
                    catch
                    {
                        // Silent catch
                    }
                    // One SaveChanges per missing FreeStyle project, run whether or not the
                    // removal could be queued.
                    Entities.SaveChanges();
                }
            }

            return retList;
        }

        /// <summary>
        /// Gets all available projects
        /// </summary>
        /// <returns>All available projects</returns>
        public override List<GTCreoProjectDto> GetProjects()
        {
            try
            {
                // The cached list itself is returned, so a caller that changes it changes the
                // cache.
                return Cache.TblProjectDto;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                throw;
            }
        }

        /// <summary>
        ///  Gets all projects in a custom group 
        /// </summary>
        /// <param name="customGroupId"></param>
        /// <returns>A list with all projects in the group</returns>
        public override List<GTTblCustomProjectGroupAssociationDto> GetProjectsForCustomGroup(long customGroupId)
        {
            try
            {
                // Any failure yields an empty list, so a caller cannot tell an error from an empty
                // group.
                return Cache.CustomProjectGroupAssociationDto.Where(x => x.CpgId == customGroupId).ToList();

            }
            catch
            {
                return new List<GTTblCustomProjectGroupAssociationDto>(0);
            }
        }

        /// <summary>
        ///  Gets all projects that are not in a custom group as simple group
        /// </summary>
        /// <param name="groupIntId"></param>
        /// <returns>A list with all projects not in the group</returns>
        public override IEnumerable<GTSimpleProjectDto> GetProjectsForCustomGroupAsSimpleGroup(long groupIntId)
        {
            List<GTSimpleProjectDto> retList = new List<GTSimpleProjectDto>();

            try
            {
                // Only Creo associations are taken, because a FreeStyle project can share the same
                // numeric id.
                List<long> idList =
                    Cache.CustomProjectGroupAssociationDto.Where(x => x.CpgId == groupIntId && x.PrjType == GTProjectType.Creo)
                        .Select(x => x.PrjId).ToList();
                // Projects outside the group get -1 as group id. If this block fails, the
                // FreeStyle block still runs and the result holds only FreeStyle projects.
                retList.AddRange(Cache.TblProjectDto.Where(x => !idList.Contains(x.IntProjectId)).Select(prj => prj.ToSimpleProject("", -1)).ToList());
            }
            catch
            {
                // ignored
            }

            try
            {
                List<long> idList =
                    Cache.CustomProjectGroupAssociationDto.Where(x => x.CpgId == groupIntId && x.PrjType == GTProjectType.FreeStyle)
                        .Select(x => x.PrjId).ToList();
                // Same exclusion for FreeStyle projects, matched on IntId; a failure here leaves
                // only the Creo part.
                retList.AddRange(Cache.TblFreeStyleProjectDto.Where(x => !idList.Contains(x.IntId)).Select(prj => prj.ToSimpleProject("", -1)).ToList());
            }
            catch
            {
                // ignored
            }

            return retList;
        }

        /// <summary>
        ///  Finds the saved Psf key for an project
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns>A list with all saved keys for an project</returns>
        public override IEnumerable<GTPsfKeyUsageDto> GetPsfKeyForProject(long id, GTAccessGroupType type)
        {
            try
            {
                // The query is deferred, so errors raised while the caller enumerates it escape
                // this try. Every entry's active flag is the inverse of the key file's Locked
                // flag.
                return Cache.TblPsfFileGroupAggregationDto
                    .Join(Cache.TblCreoLicFilesDto, psfUsage => psfUsage.PsfKeyId,
                        psf => psf.IntId,
                        (psfUsage, psf) => new { psfUsage, psf })
                        .Where(a => a.psfUsage.AccessType == type && a.psfUsage.UserId == id)
                    .Select(a =>
                               new GTPsfKeyUsageDto(id,
                                   a.psf.IntId, a.psf.DisplayName, a.psf.Comment,
                                   a.psf.PsfKeyName, a.psf.SortPos, !a.psf.Locked, type));
            }
            catch
            {
                return new List<GTPsfKeyUsageDto>(0);
            }
        }

        /// <summary>
        ///  Finds the saved Psf key for an project, also includes non saved files.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns>A list with all saved keys for an project</returns>
        public override IEnumerable<GTPsfKeyUsageDto> GetPsfKeyUsage(long id, GTAccessGroupType type)
        {
            // Assigned keys are flagged true here regardless of Locked, unlike
            // GetPsfKeyForProject.
            var usage = (Cache.TblPsfFileGroupAggregationDto
                .Join(Cache.TblCreoLicFilesDto, psfUsage => psfUsage.PsfKeyId,
                    psf => psf.IntId,
                    (psfUsage, psf) => new { psfUsage, psf })
                    .Where(a => a.psfUsage.AccessType == type && a.psfUsage.UserId == id)
                .Select(a =>
                           new GTPsfKeyUsageDto(id,
                               a.psf.IntId, a.psf.DisplayName, a.psf.Comment,
                               a.psf.PsfKeyName, a.psf.SortPos, true, type)));


            // Key files with no association for this id and type are added flagged false. For
            // example, keys 1, 2 and 3 with only 2 assigned give 2 as true and 1 and 3 as false,
            // all sorted by DisplayName.
            var nonUsage = Cache.TblCreoLicFilesDto.Where(psf => !(Cache.TblPsfFileGroupAggregationDto.Any(x => x.AccessType == type && x.PsfKeyId == psf.IntId && x.UserId == id)))
                .Select(psf => new GTPsfKeyUsageDto(id, psf.IntId, psf.DisplayName, psf.Comment, psf.PsfKeyName, psf.SortPos, false, type));

            List<GTPsfKeyUsageDto> retVal = usage.ToList();
            retVal.AddRange(nonUsage);


            return retVal.OrderBy(o => o.DisplayName).ToList();
        }

        /// <summary>
        /// Gets the license server by its id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>The license server</returns>
        public override GTCreoLicServerDto GetPtcLicServerById(long? id)
        {
            try
            {
                // A null id or an id not in the cache both give an empty server object instead of
                // null. First throws when nothing matches, which lands in the catch.
                return id == null ? new GTCreoLicServerDto() : Cache.TblCreoLicServerDto.First(x => x.IntId == id);
            }
            catch
            {
                return new GTCreoLicServerDto();
            }
        }

        /// <summary>
        /// Gets all right rights for an GroupId
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns>The found right rights</returns>
        public override IEnumerable<GTRightRightGroupAssociationDto> GetRightGroupRights(long groupId)
        {
            try
            {
                // The copy into a sized list gives the caller a list detached from the cache.
                List<GTRightRightGroupAssociationDto> query = Cache.TblRightRightGroupAssociationDto.Where(x => x.IntRightGroupId == groupId).ToList();
                List<GTRightRightGroupAssociationDto> retvals = new List<GTRightRightGroupAssociationDto>(query.Count);
                retvals.AddRange(query);
                return retvals;
            }
            catch
            {
                return new List<GTRightRightGroupAssociationDto>(0);
            }
        }

        /// <summary>
        /// Gets all right groups
        /// </summary>
        /// <returns>The right group</returns>
        public override IEnumerable<GTRightGroupsDto> GetRightGroups()
        {
            return Cache.TblRightGroupDto;
        }

        /// <summary>
        /// Gets all entries for a right group
        /// </summary>
        /// <param name="group">The right group</param>
        /// <returns>The simple right groups</returns>
        public override IEnumerable<GTSimpleGroupEntryDto> GetRightGroupsEntriesAsList(GTRightGroupsDto group)
        {
            List<GTSimpleGroupEntryDto> retList = new List<GTSimpleGroupEntryDto>();

            // Add Everybody
            if (Cache.TblUserRightGroupAssociationDto.Any(x => x.IntRightGroupId == @group.IntRightGroupId
                                                               && x.IntUserId == -1))
                retList.Add(GenerateEverybody().ToSimpleGroupEntry(@group.TxtRightGroupName,
                    @group.IntRightGroupId));

            retList.AddRange(GetRightGroupsEntries(@group.IntRightGroupId)
                .Select(g => g.ToSimpleGroupEntry(@group.TxtRightGroupName, @group.IntRightGroupId)));

            return retList;
        }
    }
}
