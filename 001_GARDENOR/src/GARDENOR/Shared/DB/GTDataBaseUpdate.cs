/*
 * Carries out the update side of the data layer: it changes, inserts or deletes rows through the
 * Entities context and then brings the matching DTO list in Cache into line. Most save methods
 * treat an id of 0 as a request to insert and any other id as an update. An insert adds a mapped
 * entity, calls SaveChanges so the generated key is filled in, and appends the mapped DTO to the
 * cache. An update finds the tracked row and copies the DTO's values onto it with
 * Entry(...).CurrentValues.SetValues. The changed DTO then replaces the cached one through
 * ReplaceEntityInCache, though a few methods set the whole cached list to null instead. Cache
 * lists are changed after the database write, so a failed save leaves the cache as it was.
 */
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.DB.Model;
using System;
using System.Linq;
using Shared.AppStatus;

namespace GARDENOR.Shared.DB
{
    /// <summary>
    /// Base class that adds update operations to GTDataBaseCreate; it reaches its data only through
    /// the inherited Entities, Cache, MapTo and Logger members.
    /// </summary>
    public abstract class GTDataBaseUpdate: GTDataBaseCreate
    {
        #region public interface
        public override void AddComputerToGroup(long id, GTSimpleGroupDto group)
        {
            // Find returns null for an unknown id, and the null check below then skips the group
            // change.
            var modifyComputer = this.Entities.TblComputer.Find(id);
            if (modifyComputer != null) modifyComputer.IntComputerGroupId = @group.Id;
            // The computer is saved first, and then a fresh DTO mapped from the tracked entity
            // replaces the cached one, so the cache holds the values as they were stored.
            this.Entities.SaveChanges();
            var changedEntityDto = MapTo<global::Shared.DB.Model.GTTblComputer, GARDENOR.Shared.DB.DTO.GTTblComputerDto>(modifyComputer);
            // Finds the cached DTO by computer id; when none is cached, ReplaceEntityInCache
            // appends the new DTO.
            ReplaceEntityInCache(
                changedEntityDto, 
                this.Cache.TblComputerDto, 
                this.Cache.TblComputerDto.Find(x => (x.IntComputerId == changedEntityDto.IntComputerId)));
        }

        public override void AddLdapToGroup(long id, long groupId)
        {
            // The three Add...ToGroup wrappers below share one helper and differ only in the
            // GTAccessType they store, so one member table holds LDAP queries, named computers and
            // named users, told apart by AccessType.
            AddToAccessGroupMember(id, groupId, GTAccessType.Ldap);
        }

        public override void AddNamedComputerToGroup(long id, long groupId)
        {
            AddToAccessGroupMember(id, groupId, GTAccessType.Computer);
        }

        public override void AddNamedUserToGroup(long id, long groupId)
        {
            AddToAccessGroupMember(id, groupId,GTAccessType.User);
        }

        public override void AddPsfToGroup(GTPsfKeyUsageDto psfKeyUsageDto)
        {
            // Stores the caller's usage type as its integer value, unlike AddPsfToProject, which
            // always writes 6; RemovePsfFromGroup and RemovePsfFromProject use that value to tell
            // the two kinds of row apart.
            var psfGroup = new GTTblPsfFileAggregation {
                PsfKeyId = psfKeyUsageDto.KeyId,
                UserId = @psfKeyUsageDto.UserId,
                AccessType = (int)psfKeyUsageDto.Type
            };
            this.Entities.TblPsfFileAggregation.Add(psfGroup);
            this.Entities.SaveChanges();
            // Group and project rows share one table and one cached list, so this DTO is appended
            // to the same cache list that AddPsfToProject uses.
            this.Cache.TblPsfFileGroupAggregationDto.Add(MapTo<global::Shared.DB.Model.GTTblPsfFileAggregation, GARDENOR.Shared.DB.DTO.GTTblPsfFileAggregationDto >(psfGroup));
        }

        public override void AddPsfToProject(GTPsfKeyUsageDto psfKeyUsageDto)
        {
            // The fixed access type 6 marks this row as a project assignment; RemovePsfFromProject
            // deletes only rows with type 6, and RemovePsfFromGroup skips them.
            var psfProject = new GTTblPsfFileAggregation {
                PsfKeyId = psfKeyUsageDto.KeyId,
                UserId = @psfKeyUsageDto.UserId,
                AccessType = 6
            };
            this.Entities.TblPsfFileAggregation.Add(psfProject);
            this.Entities.SaveChanges();
            this.Cache.TblPsfFileGroupAggregationDto.Add(MapTo<global::Shared.DB.Model.GTTblPsfFileAggregation, GARDENOR.Shared.DB.DTO.GTTblPsfFileAggregationDto>(psfProject));
        }

        public override void AddUserToGroup(long id, GTSimpleGroupDto group)
        {
            // The user is changed only when it exists, but SaveChanges and the cache update run
            // either way.
            var modifyUser = this.Entities.TblUser.Find(id);
            if (modifyUser != null) modifyUser.IntUserGroupId = @group.Id;
            this.Entities.SaveChanges();
            var changedEntityDto = MapTo<global::Shared.DB.Model.GTTblUser, GARDENOR.Shared.DB.DTO.GTTblUserDto>(modifyUser);
            ReplaceEntityInCache(
                changedEntityDto, 
                this.Cache.TblUserDto, 
                this.Cache.TblUserDto.Find(x => x.IntUserId == changedEntityDto.IntUserId));
        }

        public override void AddUserToRightGroup(long id, GARDENOR.Shared.DB.DTO.GTRightGroupsDto group)
        {
            try {
                // First throws when no link matches, and that exception is what sends control into
                // the catch block that creates the link; when a link already exists, nothing
                // changes and the cache is left alone.
                var linkExists = this.Entities.TblUserRightGroupAssociation.First(x => x.IntRightGroupId==group.IntRightGroupId && x.IntUserId == id);

            }
            catch
            {
                // Any exception from the lookup, not only a missing match, leads to this insert.
                // IntId 0 leaves key generation to the database, and the new link starts unlocked.
                var rightGroupAssociation = new GTUserRightGroupAssociation
                {
                    BlnLocked = 0,
                    IntId = 0,
                    IntUserId = id,
                    IntRightGroupId = @group.IntRightGroupId
                };
                this.Entities.TblUserRightGroupAssociation.Add(rightGroupAssociation);
                this.Entities.SaveChanges();
                var rightGroupAssociationDto = MapTo<global::Shared.DB.Model.GTUserRightGroupAssociation, GARDENOR.Shared.DB.DTO.GTUserRightGroupAssociationDto >(rightGroupAssociation);
                // The DTO is mapped after SaveChanges, so it carries the generated IntId.
                this.Cache.TblUserRightGroupAssociationDto.Add(rightGroupAssociationDto);
            }
        }

        public override void MakeAdvancedExtensions()
        {
            GTTblGardenorStatus module;
            try {
                // Reads the status row with type 0; when it is missing, First throws and the catch
                // block creates it, so after the call exactly this path has set a row of type 0
                // with value 1.
                module = this.Entities.TblGardenorStatus.First(x=> x.GardenorStatusType==0);
                module.IntValue = 1;
            }
            catch
            {
                module = new GTTblGardenorStatus
                {
                    GardenorStatusType = 0,
                    IntValue = 1
                };
                this.Entities.TblGardenorStatus.Add(module);
            }

            this.Entities.SaveChanges();
            // The cached status list is set to null rather than patched, so the next reader of
            // Cache sees no stale copy of the old value.
            this.Cache.TblGardenorStatusDto = null;
        }

        public override void ModifyGroupRightRight(long groupId, int rightId, string value)
        {
            GTRightRightGroupAssociation association;
            try
            {
                // Reads from the cached DTO list, skipping null entries, and collects every
                // association for this group and right pair, so that duplicates found in the cache
                // can be removed below.
                var multipleAssociations = this.Cache.TblRightRightGroupAssociationDto.Where(x=> x!=null && x.IntRightGroupId == groupId && x.IntRightId == rightId).ToList();

                // First on the cached list or on the table throws when there is no match. The
                // catch block below then inserts a fresh association, so a missing pair becomes an
                // insert.
                var assocDto = multipleAssociations.First();
                association = this.Entities.TblRightRightGroupAssociation.First(x => x.IntRightGroupId == groupId && x.IntRightId == rightId);
                // The new value is written onto the first cached DTO itself, and then the whole
                // DTO is copied onto the tracked row through mapping and SetValues.
                assocDto.TxtValue = value;
                this.Entities.Entry(association).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTRightRightGroupAssociationDto, GTRightRightGroupAssociation>(assocDto));
                // Keeps the first cached match and deletes the others by their own IntId; for
                // example, with three cached matches, the first is updated and the other two rows
                // are removed. Any failure while removing one duplicate is swallowed, so the other
                // removals and the update still go through.
                if (multipleAssociations.Count > 1)
                {
                    foreach (var duplicate in multipleAssociations.Skip(1))
                    {
                        try
                        {
                            this.Entities.TblRightRightGroupAssociation.Remove(
                                this.Entities.TblRightRightGroupAssociation.First(x => x.IntId == duplicate.IntId));
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }
            catch
            {
                association = new GTRightRightGroupAssociation
                {
                    IntId = 0,
                    IntRightGroupId = groupId,
                    IntRightId = rightId,
                    TxtValue = value
                };
                this.Entities.TblRightRightGroupAssociation.Add(association);
            }

            this.Entities.SaveChanges();
            // The cached association list is set to null instead of being edited, because
            // duplicates may have been removed and rows inserted or updated on this path.
            this.Cache.TblRightRightGroupAssociationDto = null;
        }

        public override void ModifyRightGroup(GARDENOR.Shared.DB.DTO.GTRightGroupsDto group)
        {
            // The row is found by the DTO's IntRightGroupId, and then the DTO is mapped to an
            // entity whose values overwrite every mapped column of the tracked row.
            var modifyRightGroup = this.Entities.TblRightGroup.Find(group.IntRightGroupId);
            this.Entities.Entry(modifyRightGroup).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTRightGroupsDto, GTRightGroups>(group));
            this.Entities.SaveChanges();
            // Maps the tracked entity after saving, so the cache gets the stored state rather than
            // the caller's DTO.
            var changedEntityDto = MapTo<GTRightGroups, GARDENOR.Shared.DB.DTO.GTRightGroupsDto>(modifyRightGroup);
            ReplaceEntityInCache(
                changedEntityDto,
                this.Cache.TblRightGroupDto,
                this.Cache.TblRightGroupDto.Find(
                    x => (x.IntRightGroupId == changedEntityDto.IntRightGroupId)));
        }

        public override void RemovePsfFromGroup(GTPsfKeyUsageDto psfKeyUsageDto)
        {
            // Selects every row for this key and user except project rows, which have type 6, so
            // one call can remove several group assignments of differing types.
            var psfsToDelete = this.Entities.TblPsfFileAggregation.Where(x => x.AccessType != 6 && x.PsfKeyId == psfKeyUsageDto.KeyId && x.UserId == psfKeyUsageDto.UserId).ToList();
            this.Entities.TblPsfFileAggregation.RemoveRange(psfsToDelete);
            this.Entities.SaveChanges();
            foreach (var psf in psfsToDelete)
            {
                // List.Remove compares by Equals, so the freshly mapped DTO only matches a cached
                // entry as far as the DTO type's equality allows.
                this.Cache.TblPsfFileGroupAggregationDto.Remove(MapTo<global::Shared.DB.Model.GTTblPsfFileAggregation, GARDENOR.Shared.DB.DTO.GTTblPsfFileAggregationDto>(psf));
            }
               
        }

        public override void RemovePsfFromProject(GTPsfKeyUsageDto psfKeyUsageDto)
        {
            // Does nothing unless the application status holds the Admin state; this check is made
            // only here among the shown removal methods.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.Admin)) return;
            // Selects only rows with type 6, the access type written by AddPsfToProject.
            var psfsToDelete = this.Entities.TblPsfFileAggregation.Where(x => x.AccessType == 6 && psfKeyUsageDto.KeyId == x.PsfKeyId && x.UserId == psfKeyUsageDto.UserId).ToList();
            this.Entities.TblPsfFileAggregation.RemoveRange(psfsToDelete);
            this.Entities.SaveChanges();
            // The shared cached aggregation list is set to null instead of having the deleted
            // entries removed one by one.
            this.Cache.TblPsfFileGroupAggregationDto = null;
        }

        public override GTTblAccessGroupUsageDto SaveAccessGroupForGroup(long userId, GTTblAccessGroupDto accessGroup, GTAccessGroupType type)
        {
            // Removes every cached and stored usage for this user and usage type before adding
            // one, so after the call at most one usage exists for the pair.
            this.Cache.TblAccessGroupUsageDto.RemoveAll(x=> x.UserId==userId && x.UsageType==type);
            this.Entities.TblAccessGroupUsage.RemoveRange(this.Entities.TblAccessGroupUsage.Where(x => x.UserId == userId && x.UsageType == (int)type));
            // A null group or an IntId of -1 means that no group is wanted: the deletions are
            // saved and an empty DTO is returned, which clears the assignment.
            if (accessGroup == null || accessGroup.IntId == -1)
            {
                // The removals queued above are written only by this SaveChanges or the one after
                // the insert, so both paths commit them.
                this.Entities.SaveChanges();
                return new GTTblAccessGroupUsageDto();
            }

            var newAccessGroupUsage = new GTTblAccessGroupUsage
            {
                UserId = userId,
                UsageType = (int)type,
                GroupId = accessGroup.IntId
            };
            this.Entities.TblAccessGroupUsage.Add(newAccessGroupUsage);
            this.Entities.SaveChanges();
            var newAccessGroupUsageDto =
                MapTo<global::Shared.DB.Model.GTTblAccessGroupUsage, GARDENOR.Shared.DB.DTO.GTTblAccessGroupUsageDto>(
                    newAccessGroupUsage);
            // The DTO is mapped after SaveChanges and so carries the generated key of the new
            // usage row.
            this.Cache.TblAccessGroupUsageDto.Add(newAccessGroupUsageDto);
            return newAccessGroupUsageDto;
        }

        public override GTSimpleGroupEntryDto SaveComputer(GTSimpleGroupEntryDto element)
        {
            global::Shared.DB.Model.GTTblComputer editComputer;
            // An Id of 0 means a new computer. An empty row is inserted and saved first to get its
            // key, and its DTO is cached, and then the fields below are filled in and saved again.
            if (element.Id == 0)
            {
                editComputer = new global::Shared.DB.Model.GTTblComputer();
                this.Entities.TblComputer.Add(editComputer);
                this.Entities.SaveChanges();
                this.Cache.TblComputerDto.Add(
                    MapTo<global::Shared.DB.Model.GTTblComputer, GARDENOR.Shared.DB.DTO.GTTblComputerDto>(editComputer));
            }
            else
            {
                editComputer = this.Entities.TblComputer.Find(element.Id);
            }

            // An unknown non-zero id returns the element unchanged and writes nothing.
            if (editComputer == null) return element;
            // The bool Locked flag is stored as the short values 1 or 0.
            editComputer.BlnLocked = element.Locked ? (short) 1 : (short) 0;
            editComputer.TxtComputerName = element.Name;
            editComputer.TxtComment = element.Comment;
            editComputer.IntComputerGroupId = element.GroupId;
            this.Entities.SaveChanges();
            var changedEntityDto =
                MapTo<global::Shared.DB.Model.GTTblComputer, GARDENOR.Shared.DB.DTO.GTTblComputerDto>(editComputer);
            // On the insert path this replaces the DTO that was just appended, found by its new
            // id, with one that holds the filled-in fields.
            ReplaceEntityInCache(
                changedEntityDto,
                this.Cache.TblComputerDto,
                this.Cache.TblComputerDto.Find(
                    x => (x.IntComputerId == changedEntityDto.IntComputerId)));
            // Gives the caller the key of the stored row, which on insert is the newly generated
            // one.
            element.Id = editComputer.IntComputerId;
            return element;
        }

        public override GTTblComputergroupDto SaveComputerGroup(GTTblComputergroupDto compGroup)
        {
            // Any exception is logged and then rethrown unchanged, so callers still see the
            // failure.
            try
            {
                var modifyComputerGroup = this.Entities.TblComputergroup.Find(compGroup.IntComputerGroupId);
                this.Entities.Entry(modifyComputerGroup).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTTblComputergroupDto,GTTblComputerGroup>(compGroup));
                this.Entities.SaveChanges();
                var newEntityDto = MapTo<global::Shared.DB.Model.GTTblComputerGroup, GARDENOR.Shared.DB.DTO.GTTblComputergroupDto>(modifyComputerGroup);
                // The cached group is replaced by a DTO mapped from the saved entity and is found
                // by IntComputerGroupId.
                ReplaceEntityInCache(
                    newEntityDto,
                    this.Cache.TblComputergroupDto,
                    this.Cache.TblComputergroupDto.Find(
                        x => (x.IntComputerGroupId == newEntityDto.IntComputerGroupId)));
                return newEntityDto;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public override GTTblSystemEnvAddDto SaveEnvSetting(GTTblSystemEnvAddDto itemToSave)
        {
            // An IntSystemEnvAddId of 0 inserts the mapped DTO. The entity that DbSet.Add returns
            // is mapped back after saving, so the returned DTO carries the new key.
            if (itemToSave.IntSystemEnvAddId == 0)
            {
                var insertedItem = this.Entities.TblSystemenvadd.Add(MapTo<GARDENOR.Shared.DB.DTO.GTTblSystemEnvAddDto, GTTblSystemEnvAdd>(itemToSave));
                this.Entities.SaveChanges();
                var dtoItem = MapTo<global::Shared.DB.Model.GTTblSystemEnvAdd, GARDENOR.Shared.DB.DTO.GTTblSystemEnvAddDto>(insertedItem);
                this.Cache.TblSystemenvaddDto.Add(dtoItem);
                return dtoItem;
            }

            var systemEnv = this.Entities.TblSystemenvadd.Find(itemToSave.IntSystemEnvAddId);
            // On update the caller's own DTO object is placed in the cache before SaveChanges, so
            // the cache holds the input rather than a copy read back from the entity, and it keeps
            // the change even if the save throws.
            this.Entities.Entry(systemEnv).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTTblSystemEnvAddDto, GTTblSystemEnvAdd>(itemToSave));
            ReplaceEntityInCache(
                itemToSave,
                this.Cache.TblSystemenvaddDto,
                this.Cache.TblSystemenvaddDto.Find(
                    x => (x.IntSystemEnvAddId == itemToSave.IntSystemEnvAddId)));
            this.Entities.SaveChanges();
            // The return value is mapped from the tracked entity and is a different object from
            // the one now in the cache.
            return MapTo<global::Shared.DB.Model.GTTblSystemEnvAdd, GARDENOR.Shared.DB.DTO.GTTblSystemEnvAddDto>(systemEnv);
        }

        public override GTFreeStyleProjectDto SaveFreeStyleProject(GARDENOR.Shared.DB.DTO.GTFreeStyleProjectDto project)
        {
            try
            {
                // An IntId of 0 means insert. The caller's DTO is mapped to a new entity, saved,
                // and mapped back so that the cached and returned DTO carry the generated id.
                if (project.IntId == 0)
                {
                    var fspDATA = MapTo<GARDENOR.Shared.DB.DTO.GTFreeStyleProjectDto, GTTblFreeStyleProject>(project);
                    this.Entities.TblFreeStyleProject.Add(fspDATA);
                    this.Entities.SaveChanges();
                    var fspDto = MapTo<global::Shared.DB.Model.GTTblFreeStyleProject, GARDENOR.Shared.DB.DTO.GTFreeStyleProjectDto>(fspDATA);
                    this.Cache.TblFreeStyleProjectDto.Add(fspDto);
                    return fspDto;
                }
                var fspNew = this.Entities.TblFreeStyleProject.Find(project.IntId);
                var fspDataNew = MapTo<GARDENOR.Shared.DB.DTO.GTFreeStyleProjectDto,GTTblFreeStyleProject>(project);
                this.Entities.Entry(fspNew).CurrentValues.SetValues(fspDataNew);
                this.Entities.SaveChanges();
                // On update the cache gets a DTO mapped from the entity built from the caller's
                // input, while the caller gets one mapped from the tracked row; the two can differ
                // in columns that SetValues does not copy.
                ReplaceEntityInCache(MapTo<global::Shared.DB.Model.GTTblFreeStyleProject, GARDENOR.Shared.DB.DTO.GTFreeStyleProjectDto>(fspDataNew), this.Cache.TblFreeStyleProjectDto, this.Cache.TblFreeStyleProjectDto.Find(x => (x.IntId == project.IntId)));
                return MapTo<global::Shared.DB.Model.GTTblFreeStyleProject, GARDENOR.Shared.DB.DTO.GTFreeStyleProjectDto>(fspNew);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public override GARDENOR.Shared.DB.DTO.GARDENORLicServerDto SaveGardenorLicServer(GARDENOR.Shared.DB.DTO.GARDENORLicServerDto tblLicServer)
        {
            // An Id of 0 inserts a new licence server through the entity that Add returns; any
            // other id updates the row found by Find.
            if (tblLicServer.Id == 0)
            {

                var licServer = MapTo<GARDENOR.Shared.DB.DTO.GARDENORLicServerDto, GARDENORLicServer>(tblLicServer);
                var dbLicServer = this.Entities.TblGARDENORLicServer.Add(licServer);
                this.Entities.SaveChanges();
                var dtoLicServer = MapTo<global::Shared.DB.Model.GARDENORLicServer, GARDENOR.Shared.DB.DTO.GARDENORLicServerDto>(dbLicServer);
                this.Cache.TblGardenorLicServerDto.Add(dtoLicServer);
                return dtoLicServer;
            }

            var dbServer = this.Entities.TblGARDENORLicServer.Find(tblLicServer.Id);
            this.Entities.Entry(dbServer).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GARDENORLicServerDto, GARDENORLicServer>(tblLicServer));
            this.Entities.SaveChanges();
            var changedEntityDto = MapTo<global::Shared.DB.Model.GARDENORLicServer, GARDENOR.Shared.DB.DTO.GARDENORLicServerDto>(dbServer);
            // Replaces the cached server, matched by Id, with the DTO read back from the saved
            // entity.
            ReplaceEntityInCache(
                changedEntityDto,
                this.Cache.TblGardenorLicServerDto,
                this.Cache.TblGardenorLicServerDto.Find(
                x => (x.Id == changedEntityDto.Id)));
            return changedEntityDto;
        }

        public override GTLdapQueryDto SaveLdapQuery(GTLdapQueryDto query, long groupId, bool isLocked)
        {
            // A new query is created first and its id is written back into the DTO, so that
            // AddLdapToGroup can link that id to the group as an LDAP member.
            if (query.IntId == 0)
            {
                query.IntId = CreateLdapQuery(query).IntId;
                AddLdapToGroup(query.IntId, groupId);
            }
            else
            {
                // Updating a query changes only its own columns; group membership is added only
                // when the query is created.
                var modifyQuery = this.Entities.TblLdapQuery.Find(query.IntId);
                this.Entities.Entry(modifyQuery).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTLdapQueryDto, GTLdapQuery>(query));
                // The caller's DTO is cached before SaveChanges, as in the other settings updates.
                ReplaceEntityInCache(
                    query,
                    this.Cache.TblLdapQueryDto,
                    this.Cache.TblLdapQueryDto.Find(x => (x.IntId == query.IntId)));
                this.Entities.SaveChanges();
            }
            return query;
        }

        public override void SavePosToProjectGrouping(long pId, int groupType, long groupId, int pos)
        {
            // Finds the association by group id, project id and project type; when there is none,
            // First throws and the catch block ignores it, so setting a position for an unknown
            // association does nothing.
            try
            {
                var customProject =
                    this.Entities.TblCustomProjectGroupAssociation.First(
                        x => x.CpgId == groupId && x.PrjId == pId && x.PrjType == groupType);
                customProject.Pos = pos;
                this.Entities.SaveChanges();
                var customProjectDto = MapTo<GTTblCustomProjectGroupAssociation, GTTblCustomProjectGroupAssociationDto>(customProject);
                // The cached entry is matched on the same three keys, with the DTO's PrjType cast
                // to int to compare with groupType.
                ReplaceEntityInCache(customProjectDto, this.Cache.CustomProjectGroupAssociationDto, this.Cache.CustomProjectGroupAssociationDto.Find(x => (x.CpgId == groupId && x.PrjId == pId && (int)x.PrjType ==groupType)));
            }
            catch
            {
                // ignored
            }
        }

        public override GTTblProjectEnvAddDto SavePrjEnvAddSetting(GTTblProjectEnvAddDto itemToSave)
        {
            // Follows the same insert or update pattern as SaveEnvSetting, on the project-level
            // table and its cached list.
            if (itemToSave.IntProjectEnvAddId == 0)
            {
                var insertedItem = this.Entities.TblProjectenvadd.Add(MapTo<GARDENOR.Shared.DB.DTO.GTTblProjectEnvAddDto, GTTblProjectEnvAdd>(itemToSave));
                this.Entities.SaveChanges();
                var dtoItem = MapTo<global::Shared.DB.Model.GTTblProjectEnvAdd, GARDENOR.Shared.DB.DTO.GTTblProjectEnvAddDto>(insertedItem);
                this.Cache.TblProjectenvaddDto.Add(dtoItem);
                return dtoItem;
            }

            var systemEnv = this.Entities.TblProjectenvadd.Find(itemToSave.IntProjectEnvAddId);
            this.Entities.Entry(systemEnv).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTTblProjectEnvAddDto, GTTblProjectEnvAdd>(itemToSave));
            // As in SaveEnvSetting, the caller's DTO goes into the cache before the save, and the
            // return value is mapped from the tracked entity.
            ReplaceEntityInCache(
                itemToSave,
                this.Cache.TblProjectenvaddDto,
                this.Cache.TblProjectenvaddDto.Find(
                    x => (x.IntProjectEnvAddId == itemToSave.IntProjectEnvAddId)));
            this.Entities.SaveChanges();
            return MapTo<global::Shared.DB.Model.GTTblProjectEnvAdd, GARDENOR.Shared.DB.DTO.GTTblProjectEnvAddDto>(systemEnv);
        }

        public override GTCreoProjectDto SaveProject(GARDENOR.Shared.DB.DTO.GTCreoProjectDto tblProject)
        {
            try
            {
                // An IntProjectId of 0 inserts and returns the DTO with the generated id;
                // otherwise the stored project gets the mapped values.
                if (tblProject.IntProjectId == 0)
                {
                    var projData = MapTo<GARDENOR.Shared.DB.DTO.GTCreoProjectDto, GTTblProject>(tblProject);
                    this.Entities.TblProject.Add(projData);
                    this.Entities.SaveChanges();
                    var projDto = MapTo<global::Shared.DB.Model.GTTblProject, GARDENOR.Shared.DB.DTO.GTCreoProjectDto>(projData);
                    this.Cache.TblProjectDto.Add(projDto);
                    return projDto;
                }
                var proj = this.Entities.TblProject.Find(tblProject.IntProjectId);
                var projDataNew = MapTo<GARDENOR.Shared.DB.DTO.GTCreoProjectDto, GTTblProject>(tblProject);
                this.Entities.Entry(proj).CurrentValues.SetValues(projDataNew);
                this.Entities.SaveChanges();
                // The cached project is replaced by a DTO mapped from the entity built from the
                // input, while the return value comes from the tracked row.
                ReplaceEntityInCache(MapTo<global::Shared.DB.Model.GTTblProject, GARDENOR.Shared.DB.DTO.GTCreoProjectDto>(projDataNew), this.Cache.TblProjectDto, this.Cache.TblProjectDto.Find(x => (x.IntProjectId == tblProject.IntProjectId)));
                return MapTo<global::Shared.DB.Model.GTTblProject, GARDENOR.Shared.DB.DTO.GTCreoProjectDto>(proj);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public override void SaveProjectGroup(GTTblProjectGroupDto group)
        {
            // Unlike most updates here, this method caches the caller's DTO before saving and
            // returns nothing.
            var modifyGroup = this.Entities.TblProjectgroup.Find(group.IntProjectGroupId);
            this.Entities.Entry(modifyGroup).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTTblProjectGroupDto, GTTblProjectGroup>(@group));
            ReplaceEntityInCache(
                group,
                this.Cache.TblProjectgroupDto,
                this.Cache.TblProjectgroupDto.Find(x => (x.IntProjectGroupId == group.IntProjectGroupId)));
            this.Entities.SaveChanges();
        }

        public override GTProjectGroupingDto SaveProjectGrouping(GTProjectGroupingDto g)
        {
            try
            {
                // When no grouping has this IntId, SetValues is skipped. Any exception in this
                // block is caught and makes the method return null instead of passing the error
                // on.
                var editGroup = this.Entities.TblCustomProjectGroup.Find(g.IntId);
                if (editGroup != null)
                    this.Entities.Entry(editGroup).CurrentValues.SetValues(MapTo<GTProjectGroupingDto, GTTblProjectGrouping>(g));
                this.Entities.SaveChanges();
                var changedEntityDto = MapTo<global::Shared.DB.Model.GTTblProjectGrouping, GTProjectGroupingDto>(editGroup);
                // Matches the cached grouping by IntId and replaces it, or appends the DTO when it
                // is not cached.
                ReplaceEntityInCache(
                    changedEntityDto,
                    this.Cache.ProjectGroupingDto,
                    this.Cache.ProjectGroupingDto.Find(
                        x => (x.IntId == changedEntityDto.IntId)));
                return changedEntityDto;
            }
            catch
            {
                return null;
            }
        }

        public override global::Shared.DB.DTO.GTSyncServerDto SaveSyncServer(global::Shared.DB.DTO.GTSyncServerDto tblSyncServer)
        {
            // The insert path sits outside the try block, so its exceptions are not logged here;
            // only update failures are logged and rethrown.
            if (tblSyncServer.IntId == 0)
            {

                var syncServer = MapTo<global::Shared.DB.DTO.GTSyncServerDto, GTSyncServer>(tblSyncServer);
                var dbSyncServer = this.Entities.TblSyncserver.Add(syncServer);
                this.Entities.SaveChanges();
                var dtoSyncServer = MapTo<global::Shared.DB.Model.GTSyncServer, global::Shared.DB.DTO.GTSyncServerDto>(dbSyncServer);
                this.Cache.TblSyncserverDto.Add(dtoSyncServer);
                return dtoSyncServer;
            }
            try
            {
                var dbSyncServer = this.Entities.TblSyncserver.Find(tblSyncServer.IntId);
                this.Entities.Entry(dbSyncServer).CurrentValues.SetValues(MapTo<global::Shared.DB.DTO.GTSyncServerDto, GTSyncServer>(tblSyncServer));
                this.Entities.SaveChanges();
                var changedEntityDto = MapTo<global::Shared.DB.Model.GTSyncServer, global::Shared.DB.DTO.GTSyncServerDto>(dbSyncServer);
                // Replaces the cached sync server matched by IntId with the DTO read back from the
                // saved row.
                ReplaceEntityInCache(
                    changedEntityDto,
                    this.Cache.TblSyncserverDto,
                    this.Cache.TblSyncserverDto.Find(
                        x => (x.IntId == changedEntityDto.IntId)));
                return changedEntityDto;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public override GTTblSystemEnvDto SaveSystemEnv(GTTblSystemEnvDto tblSystemEnv)
        {
            // An IntSystemEnvId of 0 inserts through the entity that Add returns, which is then
            // mapped back with its key; other ids take the logged update path.
            if (tblSystemEnv.IntSystemEnvId == 0)
            {

                var systemEnvDb = MapTo<GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto, GTTblSystemEnv>(tblSystemEnv);
                var systemEnvTbl = this.Entities.TblSystemenv.Add(systemEnvDb);
                this.Entities.SaveChanges();
                var systemEnvDto = MapTo<global::Shared.DB.Model.GTTblSystemEnv, GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto>(systemEnvTbl);
                this.Cache.TblSystemenvDto.Add(systemEnvDto);
                return systemEnvDto;
            }
            try
            {
                var systemEnvTbl = this.Entities.TblSystemenv.Find(tblSystemEnv.IntSystemEnvId);
                var systemEnvDb = MapTo<GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto, GTTblSystemEnv>(tblSystemEnv);
                this.Entities.Entry(systemEnvTbl).CurrentValues.SetValues(systemEnvDb);
                this.Entities.SaveChanges();
                var newEntityDto = MapTo<global::Shared.DB.Model.GTTblSystemEnv, GARDENOR.Shared.DB.DTO.GTTblSystemEnvDto>(systemEnvTbl);
                // The cache gets the DTO read back from the saved entity, matched by
                // IntSystemEnvId.
                ReplaceEntityInCache(
                    newEntityDto,
                    this.Cache.TblSystemenvDto,
                    this.Cache.TblSystemenvDto.Find(
                        x => (x.IntSystemEnvId == newEntityDto.IntSystemEnvId)));
                return newEntityDto;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public override void SaveUnitGroup(GTUnitDto unit)
        {
            // The unit row is found by IntId and overwritten from the mapped DTO; the cached entry
            // is then replaced with a DTO read back from it.
            var modifyUnitGroup = this.Entities.TblUnit.Find(unit.IntId);
            var unit1 = MapTo<GTUnitDto, GTUnit>(unit);
            this.Entities.Entry(modifyUnitGroup).CurrentValues.SetValues(unit1);
            this.Entities.SaveChanges();
            var changedEntityDto = MapTo<global::Shared.DB.Model.GTUnit, GTUnitDto>(modifyUnitGroup);
            ReplaceEntityInCache(
                changedEntityDto,
                this.Cache.TblUnitDto,
                this.Cache.TblUnitDto.Find(
                    x => (x.IntId == changedEntityDto.IntId)));
        }

        public override GTSimpleGroupEntryDto SaveUser(GTSimpleGroupEntryDto element)
        {
            global::Shared.DB.Model.GTTblUser editUser;
            // As in SaveComputer, an Id of 0 inserts an empty user to get a key and caches it, and
            // then the fields are filled in and saved a second time.
            if (element.Id == 0)
            {
                editUser = new global::Shared.DB.Model.GTTblUser();
                this.Entities.TblUser.Add(editUser);
                this.Entities.SaveChanges();
                this.Cache.TblUserDto.Add(
                    MapTo<global::Shared.DB.Model.GTTblUser, GARDENOR.Shared.DB.DTO.GTTblUserDto>(editUser));
            }
            else
            {
                editUser = this.Entities.TblUser.Find(element.Id);
            }

            // An unknown non-zero id returns the element unchanged.
            if (editUser == null) return element;
            editUser.BlnLocked = element.Locked ? (short) 1 : (short) 0;
            editUser.TxtUserName = element.Name;
            editUser.TxtSutAlias = element.Alias;
            editUser.TxtSutAliasLong = element.AliasLong;
            editUser.TxtSutAliasShort = element.AliasShort;
            editUser.TxtEmail = element.Email;
            editUser.TxtComment = element.Comment;
            // Both bool flags, Locked and IsGardenorAdmin, are stored as short 1 or 0.
            editUser.GardenorAdmin = element.IsGardenorAdmin ? (short) 1 : (short) 0;
            // A GroupId of -1 stores no user group, as null; any other value is stored as it is,
            // for example 7 becomes group 7.
            editUser.IntUserGroupId = element.GroupId == -1 ? null : (long?) element.GroupId;
            this.Entities.SaveChanges();
            var newEntityDto = MapTo<global::Shared.DB.Model.GTTblUser, GARDENOR.Shared.DB.DTO.GTTblUserDto>(editUser);
            ReplaceEntityInCache(
                newEntityDto,
                this.Cache.TblUserDto,
                this.Cache.TblUserDto.Find(x => (x.IntUserId == newEntityDto.IntUserId)));
            // Writes the stored user's key back into the element, which on insert is the newly
            // generated id.
            element.Id = editUser.IntUserId;
            return element;
        }

        public override GTTblUserGroupDto SaveUserGroup(GTTblUserGroupDto userGroup)
        {
            try
            {
                // Any exception is logged and rethrown; the cached user group is replaced only
                // after a successful save.
                var editUserGroup = this.Entities.TblUsergroup.Find(userGroup.IntUserGroupId);
                this.Entities.Entry(editUserGroup).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTTblUserGroupDto,GTTblUserGroup>(userGroup));
                this.Entities.SaveChanges();
                var newEntryDto = MapTo<global::Shared.DB.Model.GTTblUserGroup, GARDENOR.Shared.DB.DTO.GTTblUserGroupDto>(editUserGroup);
                ReplaceEntityInCache(
                    newEntryDto,
                    this.Cache.TblUsergroupDto,
                    this.Cache.TblUsergroupDto.Find(
                        x => (x.IntUserGroupId == newEntryDto.IntUserGroupId)));
                return newEntryDto;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                throw;
            }
        }

        public override void UpdateAccessGroup(GTTblAccessGroupDto currentGroup)
        {
            try
            {
                // Only the locked flag, comment and name are copied, so other columns of the
                // access group keep their stored values.
                var updatedGroup = this.Entities.TblAccessGroup.Find(currentGroup.IntId);
                // An unknown group returns without saving or touching the cache.
                if (updatedGroup == null) return;
                updatedGroup.BlnLocked = currentGroup.BlnLocked ? (short) 1 : (short) 0;
                updatedGroup.TxtComment = currentGroup.TxtComment;
                updatedGroup.TxtGroupName = currentGroup.TxtGroupName;
                this.Entities.SaveChanges();
                var changedEntityDto = MapTo<global::Shared.DB.Model.GTTblAccessGroup, GTTblAccessGroupDto>(updatedGroup);
                ReplaceEntityInCache(
                    changedEntityDto,
                    this.Cache.TblAccessGroupDto,
                    this.Cache.TblAccessGroupDto.Find(
                        x => (x.IntId == changedEntityDto.IntId)));
            }
            catch (Exception ex)
            {
                // Exceptions are logged at debug level and not rethrown, so a failed update
                // returns normally to the caller.
                Logger.Debug(ex);
            }
        }

        public override void UpdateCreoLicServer(GTCreoLicServerDto creoLicServerDto)
        {
            // The server row is found by IntId and overwritten from the mapped DTO; the cached DTO
            // is then replaced by the one read back after saving.
            var updateServer = this.Entities.TblCreoLicServer.Find(creoLicServerDto.IntId);
            this.Entities.Entry(updateServer).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTCreoLicServerDto,GTTblCreoLicServer>(creoLicServerDto));
            this.Entities.SaveChanges();
            var changedEntityDto = MapTo<global::Shared.DB.Model.GTTblCreoLicServer, GTCreoLicServerDto>(updateServer);
            ReplaceEntityInCache(
                changedEntityDto,
                this.Cache.TblCreoLicServerDto,
                this.Cache.TblCreoLicServerDto.Find(
                    x => (x.IntId == changedEntityDto.IntId)));
        }
        public override void UpdateCreoPsfFile(GTCreoLicFilesDto psf)
        {
            // Follows the same Find, SetValues, save and replace steps for a licence file row.
            var updatePsf = this.Entities.TblCreoLicFiles.Find(psf.IntId);
            this.Entities.Entry(updatePsf).CurrentValues.SetValues(MapTo<GARDENOR.Shared.DB.DTO.GTCreoLicFilesDto,GTTblCreoLicFiles>(psf));
            this.Entities.SaveChanges();
            var changedEntityDto = MapTo<global::Shared.DB.Model.GTTblCreoLicFiles, GTCreoLicFilesDto>(updatePsf);
            ReplaceEntityInCache(
                changedEntityDto,
                this.Cache.TblCreoLicFilesDto,
                this.Cache.TblCreoLicFilesDto.Find(
                    x => (x.IntId == changedEntityDto.IntId)));
        }

        public override void UpdateShadowUser(GTSimpleGroupEntryDto ctx)
        {
            try
            {
                // The shadow user is found by the element's Id; a missing row ends the method
                // without any change.
                var updatedShadow = this.Entities.TblShadowUser.Find(ctx.Id);
                if (updatedShadow == null) return;
                // Copies the locked flag, as short 1 or 0, together with the three alias fields
                // and the comment; other columns are left as stored.
                updatedShadow.BlnLocked = ctx.Locked ? (short) 1 : (short) 0;
                updatedShadow.TxtSutAliasShort = ctx.AliasShort;
                updatedShadow.TxtSutAlias = ctx.Alias;
                updatedShadow.TxtSutAliasLong = ctx.AliasLong;
                updatedShadow.TxtComment = ctx.Comment;

                this.Entities.SaveChanges();
                var changedEntityDto = MapTo<global::Shared.DB.Model.GTShadowUser, GTShadowUserDto>(updatedShadow);
                ReplaceEntityInCache(
                    changedEntityDto,
                    this.Cache.TblShadowUserDto,
                    this.Cache.TblShadowUserDto.Find(
                        x => (x.IntId == changedEntityDto.IntId)));
            }
            catch
            {
            }
        }
        #endregion

        #region private helper
        /// <summary>
        /// Adds one membership row that links a member id to a group and records the kind of member
        /// as the integer value of the access type. No check for an existing identical row is made,
        /// so repeated calls add repeated rows.
        /// </summary>
        private void AddToAccessGroupMember(long id, long groupId, GTAccessType type)
        {
            var newAccessGroupMember = new GTTblAccessGroupMember
            {
                IntGroupId = groupId,
                IntMemberId = id,
                AccessType = (int)type
            };
            this.Entities.TblAccessGroupMembers.Add(newAccessGroupMember);
            this.Entities.SaveChanges();
            // The DTO is appended after SaveChanges, so it carries the new row's generated key.
            var groupMember = this.Cache.TblAccessGroupMembersDto;
            groupMember.Add(MapTo<global::Shared.DB.Model.GTTblAccessGroupMember, GTTblAccessGroupMemberDto>(newAccessGroupMember));
        }
        #endregion

        #region Helper
        /// <summary>
        /// Puts value where elem sits in the list, or appends it when elem is not found. IndexOf
        /// compares with Equals, and callers pass the result of List.Find, which is null for
        /// reference types when nothing matches; for example, a DTO that was never cached is found
        /// at index -1 and so appended at the end.
        /// </summary>
        private static void ReplaceEntityInCache<T>(T value, System.Collections.Generic.IList<T> cache, T elem)
        {
            var idx = cache.IndexOf(elem);
            if (idx != -1)
                cache[idx] = value;
            else
                cache.Add(value);
        }
        #endregion
    }
}
