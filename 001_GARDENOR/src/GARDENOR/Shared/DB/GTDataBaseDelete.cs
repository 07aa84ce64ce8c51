/*
 * Deletes and unlinks configuration records by changing two stores in step: the tracked database
 * context in Entities and the in-memory DTO lists in Cache. Most public methods find the rows,
 * mark them for removal, trim or drop the matching cache list, and end with one SaveChanges, so
 * every pending removal from that call is committed together. Private helpers only mark rows and
 * leave SaveChanges to the public method that calls them. Many methods catch and discard every
 * exception, while others let a missing row surface as InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;

using Shared.DApp.Generic;
using Shared.DB.Enums;
using Shared.DB.Model;

namespace GARDENOR.Shared.DB
{
    /// <summary>
    /// Deletion layer over GTDataBaseUpdate. Its public members override base methods, and it is
    /// built only through the protected constructor of a concrete subclass.
    /// </summary>
    public abstract class GTDataBaseDelete : GTDataBaseUpdate
    {


        /// <summary>
        /// Deletes all computer groups and their environment settings
        /// </summary>
        public override void ClearComputerGroups()
        {
            try
            {
                // Materializing with ToList means the loop enumerates a fixed snapshot, so marking
                // rows for removal inside the loop does not disturb the enumeration.
                var computerGroupsToDelete = Entities.TblComputergroup.ToList();

                foreach (var grp in computerGroupsToDelete)
                {
                    // Runs before the group is removed, while grp.IntSystemEnvId is still
                    // readable, so the linked environment and its add-on settings are queued in
                    // the same save.
                    DeleteGroupReferences(grp.IntSystemEnvId);
                    // Removes by passing a freshly mapped DTO, so a cached item only goes if
                    // List.Remove considers it equal to that new object.
                    Cache.TblComputergroupDto.Remove(MapTo<GTTblComputerGroup, GTTblComputergroupDto>(grp));
                    Entities.TblComputergroup.Remove(grp);
                }

                // The whole cached list is dropped after the loop, so later readers of the cache
                // see null rather than a partly trimmed list.
                Cache.TblComputergroupDto = null;
                // One save commits all groups and their environment rows. Any exception, including
                // from this save, is swallowed and the caller gets no signal.
                Entities.SaveChanges();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes all computers from database
        /// </summary>
        public override void ClearComputers()
        {

            try
            {
                // The cache is emptied before the database call, so it stays empty even if the
                // save below throws and the error is swallowed.
                Cache.TblComputerDto.Clear();
                // Loads every computer row into memory and marks them all for removal in one
                // RemoveRange.
                Entities.TblComputer.RemoveRange(Entities.TblComputer.ToList());
                Entities.SaveChanges();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes all user groups and their environment settings
        /// </summary>
        public override void ClearUserGroups()
        {
            try
            {
                // Same snapshot pattern as ClearComputerGroups. Here the cached user-group list is
                // trimmed item by item and not set to null afterwards.
                var userGroupsToDelete = Entities.TblUsergroup.ToList();

                foreach (var grp in userGroupsToDelete)
                {
                    DeleteGroupReferences(grp.IntSystemEnvId);
                    Cache.TblUsergroupDto.Remove(MapTo<GTTblUserGroup, GTTblUserGroupDto>(grp));
                    Entities.TblUsergroup.Remove(grp);
                }

                Entities.SaveChanges();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same order as ClearComputers: the cache is cleared first, then all user rows are loaded
        /// and removed in one save. Errors are discarded.
        /// </summary>
        public override void ClearUsers()
        {
            try
            {
                Cache.TblUserDto.Clear();
                Entities.TblUser.RemoveRange(Entities.TblUser.ToList());
                Entities.SaveChanges();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Delete access role
        /// </summary>
        /// <param name="groupToDelete"></param>
        public override void DeleteAccessGroup(GTTblAccessGroupDto groupToDelete)
        {
            try
            {
                // Removes the role itself plus its member and usage rows, by group id, in both
                // stores, so nothing is left pointing at a deleted role after the single save.
                this.Cache.TblAccessGroupDto.RemoveAll(x => x.IntId == groupToDelete.IntId);
                this.Entities.TblAccessGroup.RemoveRange(this.Entities.TblAccessGroup.Where(x => x.IntId == groupToDelete.IntId));

                this.Cache.TblAccessGroupMembersDto.RemoveAll(x => x.IntGroupId == groupToDelete.IntId);
                this.Entities.TblAccessGroupMembers.RemoveRange(this.Entities.TblAccessGroupMembers.Where(x => x.IntGroupId == groupToDelete.IntId));

                this.Cache.TblAccessGroupUsageDto.RemoveAll(x => x.GroupId == groupToDelete.IntId);
                this.Entities.TblAccessGroupUsage.RemoveRange(this.Entities.TblAccessGroupUsage.Where(x => x.GroupId == groupToDelete.IntId));

                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        public override void DeleteComputer(long id)
        {

            // The cache is trimmed before the lookup. An unknown id then throws
            // InvalidOperationException to the caller after the cache has already changed, because
            // this method has no try block.
            this.Cache.TblComputerDto.RemoveAll(x => x.IntComputerId == id);
            this.Entities.TblComputer.Remove(Entities.TblComputer.Find(id) ??
                                             throw new InvalidOperationException());
            this.Entities.SaveChanges();

        }

        public override void DeleteComputerGroup(long id)
        {
            try
            {
                // A missing group throws inside the try, so the exception is swallowed and nothing
                // is changed.
                GTTblComputerGroup entity = Entities.TblComputergroup.Find(id) ?? throw new InvalidOperationException();
                GTTblSystemEnv systemEnvEntity = Entities.TblSystemenv.Find(entity.IntSystemEnvId);
                // The linked environment is deleted with the group, except the environment whose
                // id is 1, which is always kept. A group whose IntSystemEnvId points to no row
                // skips this block.
                if (systemEnvEntity != null && systemEnvEntity.IntSystemEnvId != 1)
                {
                    //remove all from Cache list not only the first one
                    this.Cache.TblSystemenvDto.RemoveAll(x => x.IntSystemEnvId == systemEnvEntity.IntSystemEnvId);
                    this.Entities.TblSystemenv.Remove(systemEnvEntity);
                }
                //remove all from Cache list not only the first one
                this.Cache.TblComputergroupDto.RemoveAll(x => x.IntComputerGroupId == entity.IntComputerGroupId);
                this.Entities.TblComputergroup.Remove(entity);
                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        public override void DeleteCreoLicServer(GTCreoLicServerDto key)
        {
            try
            {
                // An unknown id returns quietly and leaves the cache untouched.
                var entity = this.Entities.TblCreoLicServer.Find(key.IntId);
                if (entity == null)
                    return;
                this.Entities.TblCreoLicServer.Remove(entity);
                // First throws if the cache lacks the item. That exception is logged below and
                // SaveChanges is skipped, but the removal marked on the context stays pending
                // until the next SaveChanges on it.
                this.Cache.TblCreoLicServerDto.Remove(this.Cache.TblCreoLicServerDto.First(x => x.IntId == key.IntId));
                this.Entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// Returns true only when the cache trim, the lookup and the save all succeed. Any failure,
        /// such as an unknown id, gives false.
        /// </summary>
        public override bool DeleteEnvSetting(GTTblSystemEnvAddDto itemToDelete)
        {
            try
            {
                this.Cache.TblSystemenvaddDto.RemoveAll(x => x.IntSystemEnvAddId == itemToDelete.IntSystemEnvAddId);
                this.Entities.TblSystemenvadd.Remove(this.Entities.TblSystemenvadd.Find(itemToDelete.IntSystemEnvAddId) ??
                                                 throw new InvalidOperationException());
                this.Entities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override GTFreeStyleProjectDto DeleteFreeStyleProjectById(long id)
        {
            // Removal returns the same entity instance. Its property values stay in memory after
            // the save, which lets the method return them as a DTO of the deleted project.
            GTTblFreeStyleProject entity = Entities.TblFreeStyleProject.Remove(
                Entities.TblFreeStyleProject.Find(id) ?? throw new InvalidOperationException());
            //remove all from Cache list not only the first one
            Cache.TblFreeStyleProjectDto.RemoveAll(x => x.IntId == id);
            Entities.SaveChanges();
            return MapTo<GTTblFreeStyleProject, GTFreeStyleProjectDto>(entity);
        }

        /// <summary>
        /// Same contract as DeleteEnvSetting: true on success, false on any exception, with the
        /// cache trimmed before the lookup that may fail.
        /// </summary>
        public override bool DeletePrjEnvAddSetting(GTTblProjectEnvAddDto itemToDelete)
        {
            try
            {
                this.Cache.TblProjectenvaddDto.RemoveAll(x => x.IntProjectEnvAddId == itemToDelete.IntProjectEnvAddId);
                this.Entities.TblProjectenvadd.Remove(this.Entities.TblProjectenvadd.Find(itemToDelete.IntProjectEnvAddId) ??
                                                 throw new InvalidOperationException());
                this.Entities.SaveChanges();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public override GTCreoProjectDto DeleteProjectById(long id)
        {
            // No try block, so an unknown id throws InvalidOperationException to the caller before
            // the cache or database is touched.
            GTTblProject entity = Entities.TblProject.Remove(
                Entities.TblProject.Find(id) ?? throw new InvalidOperationException());
            //remove all from Cache list not only the first one
            Cache.TblProjectDto.RemoveAll(x => x.IntProjectId == id);
            Entities.SaveChanges();
            return MapTo<GTTblProject, GTCreoProjectDto>(entity);
        }

        public override GTCreoProjectDto DeleteProjectByName(string projectName)
        {
            // Lookup is delegated to SearchProjectByProjectName. The cache is then trimmed by
            // name, so every cached project with that exact name is removed.
            GTTblProject entity = Entities.TblProject.Remove(SearchProjectByProjectName(projectName));
            //remove all from Cache list not only the first one
            Cache.TblProjectDto.RemoveAll(x => x.TxtProjectName == projectName);
            Entities.SaveChanges();
            return MapTo<GTTblProject, GTCreoProjectDto>(entity);
        }

        /// <summary>
        /// No try block. An unknown id throws before anything is marked. Otherwise the group and
        /// the clean-up steps below are all committed by the single SaveChanges at the end.
        /// </summary>
        public override void DeleteProjectGroup(long id)
        {
            GTTblProjectGroup entity = Entities.TblProjectgroup.Find(id) ?? throw new InvalidOperationException();
            Entities.TblProjectgroup.Remove(entity);
            // These helpers only mark rows. Running them before SaveChanges lets one save commit
            // the group and all its dependent rows together.
            CleanUpProjectGroup();
            CleanUpProjectGroupDetails(id);
            CleanUpProjectRights(id);

            //remove all from Cache list not only the first one
            Cache.TblProjectgroupdetailsDto.RemoveAll(x => x.IntProjectGroupId == id || x.IntProjectGroupId == 0 || x.IntUserId == 0);

            //remove all from Cache list not only the first one
            Cache.TblProjectgroupDto.RemoveAll(x => x.IntProjectGroupId == id);
            Entities.SaveChanges();
        }

        public override void DeleteProjectGrouping(GTProjectGroupingDto key)
        {

            // Cache first, then the lookup. An unknown id throws inside the try after the cache
            // entry has gone, and the exception is discarded.
            try
            {
                //remove all from Cache list not only the first one
                this.Cache.ProjectGroupingDto.RemoveAll(x => x.IntId == key.IntId);

                this.Entities.TblCustomProjectGroup.Remove(this.Entities.TblCustomProjectGroup.Find(key.IntId) ??
                                                           throw new InvalidOperationException());
                this.Entities.SaveChanges();


            }
            catch
            {

            }

            return;
        }

        public override void DeletePsfKey(GTCreoLicFilesDto key)
        {
            try
            {
                // Same pattern as DeleteCreoLicServer: a missing row returns early, and a cache
                // miss on First is logged.
                var entity = this.Entities.TblCreoLicFiles.Find(key.IntId);
                if (entity == null)
                    return;
                this.Entities.TblCreoLicFiles.Remove(entity);
                this.Cache.TblCreoLicFilesDto.Remove(this.Cache.TblCreoLicFilesDto.First(x => x.IntId == key.IntId));
                this.Entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        public override void DeleteQueryString(GTLdapQueryDto entry)
        {
            try
            {
                var entity = this.Entities.TblLdapQuery.Find(entry.IntId);

                // A missing database row returns before the cache is touched.
                if (entity == null) return;

                this.Entities.TblLdapQuery.Remove(entity);
                // Removes the exact object passed in, so the cached entry only goes if List.Remove
                // finds it equal to entry.
                this.Cache.TblLdapQueryDto.Remove(entry);
                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        public override void DeleteRightGroup(long groupId)
        {
            try
            {
                // The group row and its cache entry are removed only if found. The association
                // cleanup below runs either way, so stray user and right links for this id are
                // deleted even without a group row.
                var entity = this.Entities.TblRightGroup.Find(groupId);
                if (entity != null)
                {
                    this.Entities.TblRightGroup.Remove(entity);
                    this.Cache.TblRightGroupDto.Remove(this.Cache.TblRightGroupDto.Find(x => x.IntRightGroupId == groupId));
                }

                this.Entities.TblUserRightGroupAssociation.RemoveRange(this.Entities.TblUserRightGroupAssociation.Where(x => x.IntRightGroupId == groupId));
                this.Entities.TblRightRightGroupAssociation.RemoveRange(this.Entities.TblRightRightGroupAssociation.Where(x => x.IntRightGroupId == groupId));
                this.Cache.TblUserRightGroupAssociationDto.RemoveAll(x => x.IntRightGroupId == groupId);
                this.Cache.TblRightRightGroupAssociationDto.RemoveAll(x => x.IntRightGroupId == groupId);
                this.Entities.SaveChanges();
            }
            catch
            {
            }

        }


        /// <summary>
        /// Ids below 1, for example 0 or -1, return at once without a lookup or exception.
        /// </summary>
        public override void DeleteSyncServer(long srvIntId)
        {
            if (srvIntId < 1)
                return;

            // Outside that guard there is no try block, so an id of 1 or more with no row throws
            // InvalidOperationException to the caller.
            this.Entities.TblSyncserver.Remove(this.Entities.TblSyncserver.Find(srvIntId) ??
                                                    throw new InvalidOperationException());

            //remove all from Cache list not only the first one
            this.Cache.TblSyncserverDto.RemoveAll(x => x.IntId == srvIntId);
            this.Entities.SaveChanges();
        }

        /// <summary>
        /// The parameter is matched against unit ids and aggregation UnitId values. For example,
        /// groupId 7 removes unit 7 and every aggregation row that references unit 7.
        /// </summary>
        public override void DeleteUnit(long groupId)
        {
            try
            {
                // Both cached lists are dropped wholesale rather than filtered, before any
                // database work, so they are null even if the save fails.
                this.Cache.TblUnitDto = null;
                this.Cache.MultiUnitAggregationDto = null;

                this.Entities.TblUnit.RemoveRange(this.Entities.TblUnit.Where(x => x.IntId == groupId));
                this.Entities.TblMultiUnitAggregation.RemoveRange(this.Entities.TblMultiUnitAggregation.Where(x => x.UnitId == groupId));
                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        /// <summary>
        /// No try block. An unknown id throws before the cache is trimmed.
        /// </summary>
        public override void DeleteUser(long id)
        {
            this.Entities.TblUser.Remove(this.Entities.TblUser.Find(id) ??
                                         throw new InvalidOperationException());
            //remove all from Cache list not only the first one
            this.Cache.TblUserDto.RemoveAll(x => x.IntUserId == id);
            this.Entities.SaveChanges();
        }

        public override void DeleteUserGroup(long id)
        {
            // Same flow as DeleteComputerGroup, including keeping the environment with id 1, but
            // without a try block, so a missing group throws to the caller.
            GTTblUserGroup entity = Entities.TblUsergroup.Find(id) ?? throw new InvalidOperationException();
            GTTblSystemEnv systemEnvEntity = Entities.TblSystemenv.Find(entity.IntSystemEnvId);
            if (systemEnvEntity != null && systemEnvEntity.IntSystemEnvId != 1)
            {
                //remove all from Cache list not only the first one
                this.Cache.TblSystemenvDto.RemoveAll(x => x.IntSystemEnvId == systemEnvEntity.IntSystemEnvId);
                this.Entities.TblSystemenv.Remove(systemEnvEntity);
            }


            //remove all from Cache list not only the first one
            this.Cache.TblUsergroupDto.RemoveAll(x => x.IntUserGroupId == entity.IntUserGroupId);
            this.Entities.TblUsergroup.Remove(entity);
            this.Entities.SaveChanges();
        }

        /// <summary>
        /// Unlinks rather than deletes: the computer row remains and only its group reference is
        /// set to null in both the cached DTO and the tracked entity.
        /// </summary>
        public override void RemoveComputerFromGroup(long id)
        {
            var item = this.Entities.TblComputer.Find(id);

            if (item != null)
            {
                // First throws if the computer is in the database but not in the cache. That
                // happens before either group reference is cleared.
                var cGrp = this.Cache.TblComputerDto.First(x => x.IntComputerId == id);
                cGrp.IntComputerGroupId = null;
                item.IntComputerGroupId = null;
            }

            // SaveChanges runs even when the id was not found, committing whatever else is pending
            // on the context.
            this.Entities.SaveChanges();
        }

        public override void RemoveComputerFromRole(long cid, long rid)
        {
            // Thin wrapper that tags the membership as a computer. RemoveUserFromRole does the
            // same for users.
            this.RemoveFromRole(cid, rid, GTAccessType.Computer);
        }

        /// <summary>
        /// Deletes a tree node and its whole subtree. First throws if the node's own aggregation
        /// row is missing.
        /// </summary>
        public override void RemoveFromMultiUnitTree(GTTreeViewUnitItem itemToRemove)
        {

            //Remove the item from the db
            this.Entities.TblMultiUnitAggregation.Remove(this.Entities.TblMultiUnitAggregation.First(x => x.IntId == itemToRemove.Id));

            //Remove all the items below
            foreach (var processingItem in itemToRemove.Children)
            {
                // Each recursive call also runs SaveChanges. The first child's save therefore
                // already commits the parent's pending removal. For a root with two leaf children
                // there are three saves, and the last one is the root's.
                this.RemoveFromMultiUnitTree(processingItem);
            }

            //Remove all entries whose unit no longer exists
            this.Entities.TblMultiUnitAggregation.RemoveRange(
                this.Entities.TblMultiUnitAggregation.Where(x => 
                !this.Entities.TblUnit.Select(y => y.IntId).Contains(x.UnitId)
                ));

            this.Entities.SaveChanges();
            // The cached aggregation list is dropped only after the save, and is dropped again at
            // every level.
            this.Cache.MultiUnitAggregationDto = null;
        }

        public override void RemoveProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group)
        {
            try
            {
                // remove proper items not only the first one
                this.Cache.TblProjectrightsDto.RemoveAll(
                    x => x.IntProjectGroupId == group.Id && x.IntProjectId == id && x.ProjectType == prjType);
                this.Entities.TblProjectrights.RemoveRange(
                    this.Entities.TblProjectrights.Where(
                        x => x.IntProjectGroupId == group.Id && x.IntProjectId == id && x.ProjectType == (int)prjType));
                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        public override void RemoveProjFromGrouping(GTProjectGroupingDto currentGrouping, IGTGenericProject selectedPrj)
        {
            try
            {
                // True only when the runtime type is GTCreoProject or a base type of it. Every
                // other type, including a subclass of GTCreoProject, is treated as FreeStyle.
                GTProjectType prjType = selectedPrj.GetType().IsAssignableFrom(typeof(GTCreoProject))
                    ? GTProjectType.Creo
                    : GTProjectType.FreeStyle;

                // remove proper items not only the first one
                this.Cache.CustomProjectGroupAssociationDto.RemoveAll(
                    x => x.CpgId == currentGrouping.IntId
                         && x.PrjId == selectedPrj.Id
                         && x.PrjType == prjType);

                this.Entities.TblCustomProjectGroupAssociation.RemoveRange(
                    this.Entities.TblCustomProjectGroupAssociation.Where(
                        x => x.CpgId == currentGrouping.IntId
                             && x.PrjId == selectedPrj.Id
                             && x.PrjType == (int)prjType));
                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        public override void RemoveSyncServerFromGroup(long id, long groupId, GTAccessGroupType groupType)
        {
            // The database removal is outside the try, so a query failure here reaches the caller.
            this.Entities.SyncServerUsage.RemoveRange(
                this.Entities.SyncServerUsage.Where(
                    x => x.IntId == id && x.GroupId == groupId && x.GroupType == groupType));
            try
            {
                // Only the first matching cache entry is removed, while the database removes all
                // matches. If the cache holds none, First's exception is swallowed so that
                // SaveChanges still runs.
                this.Cache.SyncServerUsageDto.Remove(this.Cache.SyncServerUsageDto.First(
                    x => x.IntId == id && x.GroupId == groupId && x.GroupType == groupType));
            }
            catch
            {
            }
            this.Entities.SaveChanges();
        }

        /// <summary>
        /// Like RemoveComputerFromGroup, this only clears the user's group reference. The cache
        /// lookup uses List.Find, which returns null on a miss instead of throwing.
        /// </summary>
        public override void RemoveUserFromGroup(long id)
        {
            var item = this.Entities.TblUser.Find(id);

            if (item != null)
            {
                var cGrp = this.Cache.TblUserDto.Find(x => x.IntUserId == id);
                cGrp.IntUserGroupId = null;
                item.IntUserGroupId = null;
            }

            this.Entities.SaveChanges();
        }

        public override void RemoveUserFromProjectGroup(long id, GTSimpleGroupDto group)
        {
            try
            {
                // Deletes the membership rows for this user in this group from both stores. The
                // user and group rows themselves are kept.
                Entities.TblProjectgroupdetails.RemoveRange(
                    this.Entities.TblProjectgroupdetails.Where(x => x.IntUserId == id && x.IntProjectGroupId == group.Id));
                // remove proper items not only the first one
                this.Cache.TblProjectgroupdetailsDto.RemoveAll(x => x.IntUserId == id && x.IntProjectGroupId == group.Id);
                this.Entities.SaveChanges();
            }
            catch
            {
            }
        }

        public override void RemoveUserFromRightGroup(long userId, long groupId)
        {
            // Same shape as RemoveSyncServerFromGroup: all matching database rows are removed, the
            // first cache match is removed if present, and the save always runs.
            this.Entities.TblUserRightGroupAssociation.RemoveRange(this.Entities.TblUserRightGroupAssociation.Where(x =>
                x.IntRightGroupId == groupId && x.IntUserId == userId));
            try
            {
                this.Cache.TblUserRightGroupAssociationDto.Remove(this.Cache.TblUserRightGroupAssociationDto.First(x =>
                    x.IntRightGroupId == groupId && x.IntUserId == userId));
            }
            catch
            {
            }
            this.Entities.SaveChanges();
        }

        public override void RemoveUserFromRole(long uid, long rid)
        {
            this.RemoveFromRole(uid, rid, GTAccessType.User);
        }

        /// <summary>
        /// Deletes project groups dated from root.
        /// </summary>
        private void CleanUpProjectGroup()
        {
            try
            {
                // Marks every project group with id 0 for removal. The caller's SaveChanges
                // commits it.
                var projectGroupToDelete = this.Entities.TblProjectgroup.Where(x => x.IntProjectGroupId == 0).ToList();

                foreach (var projGroup in projectGroupToDelete)
                    this.Entities.TblProjectgroup.Remove(projGroup);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Deletes group detail entries, that map to the group only or where group and user is 0
        /// </summary>
        /// <param name="id"></param>
        private void CleanUpProjectGroupDetails(long id)
        {
            try
            {
                // Because && binds tighter than ||, this matches rows of the given group or rows
                // where both group and user are 0. For example, with id 5, the rows (5, 12) and
                // (0, 0) match, but (0, 12) does not.
                foreach (var groupDetail in this.Entities.TblProjectgroupdetails.Where(x =>
                    x.IntProjectGroupId == id || x.IntProjectGroupId == 0 && x.IntUserId == 0).ToList())
                {
                    this.Entities.TblProjectgroupdetails.Remove(groupDetail);
                }
            }
            catch
            {
            }
        }

        private void CleanUpProjectRights(long id)
        {
            try
            {
                // The checks against TblProject and TblProjectgroup run in the database before the
                // caller saves, so the group being deleted still exists there. Its rights are
                // caught only by the first clause. The other two clauses sweep rights whose
                // project or group row is absent.
                foreach (var pr in this.Entities.TblProjectrights.Where(x =>
                    x.IntProjectGroupId == id
                    || !this.Entities.TblProject.Any(y => y.IntProjectId == x.IntProjectId)
                    || !this.Entities.TblProjectgroup.Any(y => y.IntProjectGroupId == x.IntProjectGroupId)).ToList())
                {
                    this.Entities.TblProjectrights.Remove(pr);
                }
            }
            catch
            {
            }
        }

        private void DeleteGroupReferences(long? systemEnvId)
        {
            // A group without an environment link has nothing to remove.
            if (systemEnvId == null)
                return;

            try
            {
                // If the environment is not in the cache, Find returns null and the throw happens
                // before any database removal is queued, so the database rows for it are left in
                // place.
                this.Cache.TblSystemenvDto.Remove(this.Cache.TblSystemenvDto.Find(x => x.IntSystemEnvId == systemEnvId) ??
                                              throw new InvalidOperationException());
                //remove all from Cache list not only the first one
                this.Cache.TblSystemenvaddDto.RemoveAll(x => x.IntSystemEnvId == systemEnvId);
                // Marks the environment row and all its add-on rows for removal. The caller's
                // SaveChanges commits them.
                this.Entities.TblSystemenv.Remove(this.Entities.TblSystemenv.Find(systemEnvId) ??
                                              throw new InvalidOperationException());
                this.Entities.TblSystemenvadd.RemoveRange(
                    this.Entities.TblSystemenvadd.Where(x => x.IntSystemEnvId == systemEnvId));
            }
            catch
            {
            }
        }

        private void RemoveFromRole(long uid, long rid, GTAccessType type)
        {
            try
            {
                // First throws when there is no matching membership, so that case ends in the
                // logged catch block. The null check after it is not reached by that path.
                var role = this.Entities.TblAccessGroupMembers.First(x => x.IntGroupId == rid && x.IntMemberId == uid && x.AccessType == (int)type);
                if (role == null)
                    return;


                // The database compares AccessType as an int, while the cache compares the enum
                // directly.
                this.Cache.TblAccessGroupMembersDto.Remove(this.Cache.TblAccessGroupMembersDto.First(x =>
                    x.IntGroupId == rid && x.IntMemberId == uid && x.AccessType == type));

                this.Entities.TblAccessGroupMembers.Remove(role);
                this.Entities.SaveChanges();
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        protected GTDataBaseDelete()
        {
        }
    }
}
