/*
 * Adds rows to the configuration database and keeps the in-memory Cache in step with them. Most
 * members build an entity, add it to Entities, call SaveChanges, then map the saved entity to a
 * DTO and append it to the matching Cache list. Mapping after the save lets the DTO carry any key
 * the database generated. Some members set a Cache list to null instead of appending to it. The
 * import methods update or insert computers and users by name, and the unit-tree methods rewrite
 * parent links in the multi-unit aggregation table recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Import;
using Shared.DB.Enums;
using Shared.DB.Model;
using Shared.Extensions;
using Shared.ViewModel;
using GARDENOR.Configurator.ViewModel;
using Shared.DB.DTO;

namespace GARDENOR.Shared.DB
{

    /// <summary>
    /// Abstract layer on top of the read layer. It relies on the inherited Entities context, Cache,
    /// MapTo and Logger, and every public member here overrides a base declaration.
    /// </summary>
    public abstract class GTDataBaseCreate : GTDataBaseRead
    {

        /// <summary>
        /// Returns a new DTO mapped from the saved entity, not the query passed in, so callers
        /// should use the returned object to see the stored key.
        /// </summary>
        protected GTLdapQueryDto CreateLdapQuery(GTLdapQueryDto query)
        {
            var newItem = MapTo<GTLdapQueryDto, GTLdapQuery>(query);
            Entities.TblLdapQuery.Add(newItem);
            Entities.SaveChanges();
            var dbModel = MapTo<GTLdapQuery, GTLdapQueryDto>(newItem);
            Cache.TblLdapQueryDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// Pos is set to int.MaxValue, the largest possible value, so any ordering by Pos puts the
        /// new association after the existing ones.
        /// </summary>
        public override void AddProjectToGrouping(long id, GTProjectType projectType, GTProjectGroupingDto group)
        {
            var item = new GTTblCustomProjectGroupAssociation { PrjId = id, CpgId = group.IntId, PrjType = (int)projectType, Pos = int.MaxValue };
            Entities.TblCustomProjectGroupAssociation.Add(item);
            Entities.SaveChanges();
            Cache.CustomProjectGroupAssociationDto.Add(MapTo<GTTblCustomProjectGroupAssociation, GTTblCustomProjectGroupAssociationDto>(item));
        }

        public override void AddProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group)
        {

            // The rights row uses IntStatus 1, the same value CopyProjectGroupSettings writes for
            // copied rights.
            var item = new GTTblProjectRights
            {
                IntProjectId = id,
                IntProjectGroupId = group.Id,
                IntStatus = 1,
                ProjectType = (int)prjType
            };
            Entities.TblProjectrights.Add(item);

            // Marks the project as using groups in both the entity and its cached DTO. The cached
            // DTO's Find result is used directly, so a matching cache entry must exist whenever
            // the entity is found. Other project types get the rights row without any flag change.
            switch (prjType)
            {
                case GTProjectType.Creo:
                    var creoProject = Entities.TblProject.Find(id);
                    if (creoProject != null)
                    {
                        creoProject.BlnUseGroups = 1;
                        Cache.TblProjectDto.Find(x => x.IntProjectId == id).BlnUseGroups = true;
                    }
                    break;
                case GTProjectType.FreeStyle:
                    var freeStyleProject = Entities.TblFreeStyleProject.Find(id);
                    if (freeStyleProject != null)
                    {
                        freeStyleProject.UseProjectGroup = 1;
                        Cache.TblFreeStyleProjectDto.Find(x => x.IntId == id).UseProjectGroup = true;
                    }
                    break;
            }

            // One save stores both the new rights row and the changed project flag.
            Entities.SaveChanges();
            Cache.TblProjectrightsDto.Add(MapTo<GTTblProjectRights, GTTblProjectRightsDto>(item));
        }

        public override void AddSyncServerToGroup(GTSyncServerDto srv, long groupId, GTAccessGroupType groupType)
        {
            var dbItem = new GTSyncServerUsage
            {
                GroupId = groupId,
                GroupType = groupType,
                SyncServerId = srv.IntId
            };

            Entities.SyncServerUsage.Add(dbItem);
            Entities.SaveChanges();
            Cache.SyncServerUsageDto.Add(MapTo<GTSyncServerUsage, GTSyncServerUsageDto>(dbItem));
        }

        /// <summary>
        /// AncestorId -1 marks a root node, the same value SaveMultiUnitTree uses for items without
        /// a parent. IntId 0 lets the store assign the key.
        /// </summary>
        public override void AddUnitToRoot(GTConfigGroup g)
        {
            Entities.TblMultiUnitAggregation.Add(new GTTblMultiUnitUnit
            {
                IntId = 0,
                AncestorId = -1,
                Locked = false,
                UnitId = g.Id
            });

            Entities.SaveChanges();
            // The aggregation cache is set to null here rather than given the new row.
            Cache.MultiUnitAggregationDto = null;
        }

        public override void AddUserToProjectGroup(long id, GTSimpleGroupDto group)
        {
            var item = new GTTblProjectGroupDetails { IntUserId = id, IntProjectGroupId = group.Id };
            Entities.TblProjectgroupdetails.Add(item);
            Entities.SaveChanges();
            Cache.TblProjectgroupdetailsDto.Add(MapTo<GTTblProjectGroupDetails, GTTblProjectGroupDetailsDto>(item));
        }

        /// <summary>
        /// Copies the parameter/value pairs of the original project as read from the cache, not
        /// from the database. If the original has none, nothing is added, but the env cache is
        /// still set to null.
        /// </summary>
        public override void CopyProjectEnvSettings(long origProjectId, long copyProjectId)
        {
            var newEnvAdd = Cache.TblProjectenvaddDto.Where(x => x.IntProjectId == origProjectId).ToList();
            foreach (var item in newEnvAdd)
                Entities.TblProjectenvadd.Add(new GTTblProjectEnvAdd
                {
                    IntProjectId = copyProjectId,
                    TxtParam = item.TxtParam,
                    TxtParamValue = item.TxtParamValue
                });

            Entities.SaveChanges();
            Cache.TblProjectenvaddDto = null;
        }

        /// <summary>
        /// Sets the group flag on the new project first, then copies every rights row that the
        /// template has for the same project type, giving each copy status 1.
        /// </summary>
        public override void CopyProjectGroupSettings(long templateId, long newProjectId, GTProjectType prjType)
        {
            // prepare new project for extra settings
            switch (prjType)
            {
                case GTProjectType.Creo:
                    var creoProject = Entities.TblProject.Find(newProjectId);
                    if (creoProject != null)
                    {
                        creoProject.BlnUseGroups = 1;
                        Cache.TblProjectDto.Find(x => x.IntProjectId == newProjectId).BlnUseGroups = true;
                    }
                    break;
                case GTProjectType.FreeStyle:
                    var freeStyleProject = Entities.TblFreeStyleProject.Find(newProjectId);
                    if (freeStyleProject != null)
                    {
                        freeStyleProject.UseProjectGroup = 1;
                        Cache.TblFreeStyleProjectDto.Find(x => x.IntId == newProjectId).UseProjectGroup = true;
                    }
                    break;
            }

            // This is a lazy query over the cached list, so it is enumerated in the loop below.
            var templateRights = Cache.TblProjectrightsDto.Where(x => x.IntProjectId == templateId && x.ProjectType == prjType);

            // Copies are collected here and added to the cache only after the loop. Adding them to
            // TblProjectrightsDto while the lazy query above still enumerates that list would
            // change the list during enumeration. Waiting until after the save also gives the DTOs
            // their generated keys.
            var saveRights = new List<GTTblProjectRights>();

            foreach (var dbModel in templateRights.Select(templateGroup => new GTTblProjectRights
            {
                IntProjectId = newProjectId,
                IntProjectGroupId = templateGroup.IntProjectGroupId,
                IntStatus = 1,
                ProjectType = (int)prjType
            }))
            {
                Entities.TblProjectrights.Add(dbModel);
                saveRights.Add(dbModel);
            }

            Entities.SaveChanges();

            foreach (var item in saveRights)
                Cache.TblProjectrightsDto.Add(MapTo<GTTblProjectRights, GTTblProjectRightsDto>(item));
        }
        /// <summary>
        /// The project id is matched against the UserId column of the PSF aggregation for the given
        /// access type. Any exception is caught and discarded, so the method returns normally
        /// whether or not rows were saved. The cache is set to null only after a successful save.
        /// </summary>
        public override void CopyProjectPsfSettings(long origProjectId, long copyProjectId, GTAccessGroupType accessType)
        {
            try
            {
                var newPsfAdd = Cache.TblPsfFileGroupAggregationDto.Where(
                    x => x.AccessType == accessType && x.UserId == origProjectId);

                foreach (var item in newPsfAdd)
                    Entities.TblPsfFileAggregation.Add(new GTTblPsfFileAggregation
                    {
                        AccessType = (int)accessType,
                        PsfKeyId = item.PsfKeyId,
                        UserId = copyProjectId
                    });

                Entities.SaveChanges();
                Cache.TblPsfFileGroupAggregationDto = null;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The name is always "New Role", with no check for duplicates, unlike groups created
        /// through GenerateNewName.
        /// </summary>
        public override GTTblAccessGroupDto CreateAccessGroup()
        {
            var item = new GTTblAccessGroup
            {
                TxtGroupName = "New Role",
                BlnLocked = 0,
                OldId = 0
            };

            Entities.TblAccessGroup.Add(item);
            Entities.SaveChanges();
            var dbModel = MapTo<GTTblAccessGroup, GTTblAccessGroupDto>(item);
            Cache.TblAccessGroupDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// Creates and saves a fresh system environment first, so the group can store its key. That
        /// makes two saves per call. A null name becomes a unique generated name: if "New Computer
        /// Group" and "New Computer Group (0)" are already cached, the group is named "New Computer
        /// Group (1)".
        /// </summary>
        public override GTTblComputergroupDto CreateComputerGroup(string name = null, string comment = null)
        {
            var newSysEnv = CreateNewSystemEnv().IntSystemEnvId;
            var item = new GTTblComputerGroup
            {
                BlnLocked = 0,
                IntSystemDetailId = 0,
                IntSystemEnvId = newSysEnv,
                TxtComment = comment ?? string.Empty,
                TxtComputerGroupName = name ?? GenerateNewName("New Computer Group",
                nameToTest => Cache.TblComputergroupDto.Where(x => x.TxtComputerGroupName == nameToTest).ToList().Count)
            };

            Entities.TblComputergroup.Add(item);
            Entities.SaveChanges();
            var dbModel = MapTo<GTTblComputerGroup, GTTblComputergroupDto>(item);
            Cache.TblComputergroupDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// Inserts a server row with an empty server value, zeroed behavior flags and a fixed
        /// display name. The name is not checked for duplicates.
        /// </summary>
        public override GTCreoLicServerDto CreateCreoLicServer()
        {
            var newItem = new GTTblCreoLicServer
            {
                Locked = 0,
                Comment = string.Empty,
                DisplayName = "New Creo License Server",
                CreoLicServer = "",
                BackupBehavior = 0,
                Behavior = 0,
                IsBackup = 0
            };

            Entities.TblCreoLicServer.Add(newItem);
            Entities.SaveChanges();
            var dbModel = MapTo<GTTblCreoLicServer, GTCreoLicServerDto>(newItem);
            Cache.TblCreoLicServerDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// The generated name is checked only against cached project groups.
        /// </summary>
        public override GTTblProjectGroupDto CreateProjectGroup()
        {
            var newItem = new GTTblProjectGroup
            {
                BlnLocked = 0,
                IntProjectGroupId = 0,
                TxtComment = "",
                TxtProjectGroupName = GenerateNewName("New Project Group",
                nameToTest => Cache.TblProjectgroupDto.Where(x => x.TxtProjectGroupName == nameToTest).ToList().Count)
            };
            Entities.TblProjectgroup.Add(newItem);
            Entities.SaveChanges();

            var dbModel = MapTo<GTTblProjectGroup, GTTblProjectGroupDto>(newItem);
            Cache.TblProjectgroupDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// Every new grouping gets the fixed name "Custom Grouping" and Pos 0, whatever groupings
        /// already exist.
        /// </summary>
        public override GTProjectGroupingDto CreateProjectGrouping()
        {
            var item = new GTTblProjectGrouping
            {
                Description = "",
                Image = "",
                GroupType = 0,
                Locked = 0,
                Name = "Custom Grouping",
                Pos = 0
            };
            Entities.TblCustomProjectGroup.Add(item);
            Entities.SaveChanges();

            var dbModel = MapTo<GTTblProjectGrouping, GTProjectGroupingDto>(item);
            Cache.ProjectGroupingDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// A new key always starts with the file name "parametric.psf" and a fixed display name.
        /// </summary>
        public override GTCreoLicFilesDto CreatePsfKey()
        {
            var newItem = new GTTblCreoLicFiles
            {
                Locked = 0,
                Comment = string.Empty,
                DisplayName = "New psf key",
                PsfKeyName = "parametric.psf"
            };
            Entities.TblCreoLicFiles.Add(newItem);
            Entities.SaveChanges();
            var dbModel = MapTo<GTTblCreoLicFiles, GTCreoLicFilesDto>(newItem);
            Cache.TblCreoLicFilesDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// The group has to be saved before CreateUserRightAssociations runs, because that call
        /// needs the generated IntRightGroupId.
        /// </summary>
        public override GTRightGroupsDto CreateRightGroup(string newName)
        {
            var item = new GTRightGroups
            {
                BlnLocked = 0,
                IntRightGroupId = 0,
                TxtComment = "",
                TxtRightGroupName = newName
            };
            Entities.TblRightGroup.Add(item);
            Entities.SaveChanges();

            var dbModel = MapTo<GTRightGroups, GTRightGroupsDto>(item);
            Cache.TblRightGroupDto.Add(dbModel);
            CreateUserRightAssociations(dbModel.IntRightGroupId);
            return dbModel;
        }

        /// <summary>
        /// If any step fails, the exception is logged at debug level and the input DTO is returned
        /// unchanged. Callers get no exception in that case, and the cache is left without the new
        /// user.
        /// </summary>
        public override GTShadowUserDto CreateShadowUser(GTShadowUserDto shadowUser)
        {
            try
            {
                var newItem = MapTo<GTShadowUserDto, GTShadowUser>(shadowUser);
                Entities.TblShadowUser.Add(newItem);
                Entities.SaveChanges();
                var dbModel = MapTo<GTShadowUser, GTShadowUserDto>(newItem);

                Cache.TblShadowUserDto.Add(dbModel);

                return dbModel;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
            return shadowUser;
        }

        /// <summary>
        /// Same steps as the private CreateNewSystemEnv, but nothing is returned.
        /// </summary>
        public override void CreateSystemEnv()
        {
            var item = new GTTblSystemEnv();
            Entities.TblSystemenv.Add(item);
            Entities.SaveChanges();
            Cache.TblSystemenvDto.Add(MapTo<GTTblSystemEnv, GTTblSystemEnvDto>(item));
        }

        /// <summary>
        /// When name is null, a unique name is generated. When configFolder is empty, the config
        /// path falls back to the unit name. For example, if "New Unit" is already cached and both
        /// name and configFolder are null, the unit and its path both become "New Unit (0)". A new
        /// system environment is saved first.
        /// </summary>
        public override GTUnitDto CreateUnit(string name, string comment, string configFolder)
        {
            var newSysEnv = CreateNewSystemEnv().IntSystemEnvId;
            var unitName = name ?? GenerateNewName("New Unit",
                nameToTest => Cache.TblUnitDto.Where(x => x.TxtUnitName == nameToTest).ToList().Count);
            var item = new GTUnit
            {
                BlnLocked = 0,
                IntSysEnvId = newSysEnv,
                TxtComment = comment ?? string.Empty,
                TxtUnitName = unitName,
                TxtConfigPath = configFolder.IsEmpty() ? unitName : configFolder
            };

            Entities.TblUnit.Add(item);
            Entities.SaveChanges();
            var dbModel = MapTo<GTUnit, GTUnitDto>(item);
            Cache.TblUnitDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// Follows the same steps as CreateComputerGroup: it saves a new system environment, then
        /// the group, generating a unique name when name is null.
        /// </summary>
        public override GTTblUserGroupDto CreateUserGroup(string name = null, string comment = null)
        {
            var newSysEnv = CreateNewSystemEnv().IntSystemEnvId;

            var item = new GTTblUserGroup
            {
                BlnLocked = 0,
                IntSystemDetailId = 0,
                IntSystemEnvId = newSysEnv,
                TxtComment = comment ?? string.Empty,
                TxtUserGroupName = name ?? GenerateNewName("New User Group",
                nameToTest => Cache.TblUsergroupDto.Where(x => x.TxtUserGroupName == nameToTest).ToList().Count)
            };

            Entities.TblUsergroup.Add(item);
            Entities.SaveChanges();
            var dbModel = MapTo<GTTblUserGroup, GTTblUserGroupDto>(item);
            Cache.TblUsergroupDto.Add(dbModel);

            return dbModel;
        }

        /// <summary>
        /// Updates or inserts computers by name. Rows with an empty COMPUTERNAME are skipped. Each
        /// row is saved on its own, and the computer cache is rebuilt once after the loop.
        /// </summary>
        public override void ImportCmps(IEnumerable<GTImportCmp> cmpList)
        {
            foreach (var newCmp in cmpList)
            {
                if (newCmp.COMPUTERNAME.IsEmpty()) continue;

                // First throws when no computer has this name. The exception is swallowed, so the
                // blank entity with IntComputerId 0 remains and is inserted further down.
                var dbCmp = new GTTblComputer();
                try
                {
                    dbCmp = Entities.TblComputer.First(x => x.TxtComputerName == newCmp.COMPUTERNAME);
                }
                catch { }

                long? dbCmp2 = null;
                // An empty COMPUTERGROUP leaves dbCmp2 null, which clears the group of an existing
                // computer. A group name with no match makes First throw, and the catch creates a
                // computer group with that name.
                if (!newCmp.COMPUTERGROUP.IsEmpty())
                    try
                    {
                        dbCmp2 = Entities.TblComputergroup.First(x => x.TxtComputerGroupName == newCmp.COMPUTERGROUP)?.IntComputerGroupId;
                    }
                    catch
                    {
                        dbCmp2 = CreateComputerGroup(newCmp.COMPUTERGROUP)?.IntComputerGroupId;
                    }
                dbCmp.IntComputerGroupId = dbCmp2;

                dbCmp.TxtComment = newCmp.DESCRIPTION;
                dbCmp.TxtComputerName = newCmp.COMPUTERNAME;

                // A key of 0 means no stored computer was found, so the entity is added. Otherwise
                // the new values are copied onto the tracked stored entity.
                if (dbCmp.IntComputerId == 0) Entities.TblComputer.Add(dbCmp);
                else
                    Entities.Entry(Entities.TblComputer.Find(dbCmp.IntComputerId)).CurrentValues.SetValues(dbCmp);
                Entities.SaveChanges();
            }
            Cache.TblComputerDto = GTDataBase.GetCacheCreate().CreateComputerCache();
        }

        /// <summary>
        /// Updates or inserts users by name, in the same way as ImportCmps. The user cache is
        /// rebuilt after every row, not once after the loop.
        /// </summary>
        public override void ImportUsers(IEnumerable<GTImportUsr> usrList)
        {
            foreach (var newUsr in usrList)
            {
                if (newUsr.USERNAME.IsEmpty()) continue;

                var dbUsr = new GTTblUser();
                try
                {
                    dbUsr = Entities.TblUser.First(x => x.TxtUserName == newUsr.USERNAME);
                }
                catch {
                }

                // A failed group lookup is swallowed here. The missing group is created further
                // down instead.
                long? dbUsr2 = null;
                if (!newUsr.USERGROUP.IsEmpty())
                    try
                    {
                        dbUsr2 = Entities.TblUsergroup.First(x => x.TxtUserGroupName == newUsr.USERGROUP)?.IntUserGroupId;
                    }
                    catch
                    {
                    }

                dbUsr.TxtUserName = newUsr.USERNAME;
                dbUsr.TxtSutAlias = newUsr.ALIAS;
                dbUsr.TxtSutAliasLong = newUsr.ALIASLONG;
                dbUsr.TxtSutAliasShort = newUsr.ALIASSHORT;
                dbUsr.TxtComment = newUsr.DESCRIPTION;
                dbUsr.TxtEmail = newUsr.EMAIL;

                // dbUsr2 can only be non-null when USERGROUP is non-empty, so this branch runs
                // exactly when a group name is given. An empty group name keeps an existing user's
                // current group. A name with no match creates a user group.
                if (dbUsr2 != null || !newUsr.USERGROUP.IsEmpty())
                {
                    dbUsr.IntUserGroupId = dbUsr2 ?? CreateUserGroup(newUsr.USERGROUP)?.IntUserGroupId;
                }

                if (dbUsr.IntUserId == 0) 
                    Entities.TblUser.Add(dbUsr);
                else
                    Entities.Entry(Entities.TblUser.Find(dbUsr.IntUserId)).CurrentValues.SetValues(dbUsr);

                Entities.SaveChanges();
                Cache.TblUserDto = GTDataBase.GetCacheCreate().CreateUserCache();
            }
        }
        /// <summary>
        /// Each top-level item is passed to the private overload, which writes that item's children
        /// and their descendants, not the item itself. Afterwards, aggregation rows whose UnitId no
        /// longer exists in TblUnit are removed, and the aggregation cache is set to null.
        /// </summary>
        public override void SaveMultiUnitTree(GTUnitTreeViewModel model)
        {
            foreach (var child in model)
            {
                SaveMultiUnitTree(child);
            }

            Entities.TblMultiUnitAggregation.RemoveRange(Entities.TblMultiUnitAggregation.Where(x => !Entities.TblUnit.Select(u => u.IntId).Contains(x.UnitId)));
            Entities.SaveChanges();
            Cache.MultiUnitAggregationDto = null;
        }
        #region private 
        /// <summary>
        /// Saves immediately so that IntSystemEnvId is assigned before callers store it on a new
        /// group or unit.
        /// </summary>
        private GTTblSystemEnv CreateNewSystemEnv()
        {
            var item = new GTTblSystemEnv();
            Entities.TblSystemenv.Add(item);
            Entities.SaveChanges();
            Cache.TblSystemenvDto.Add(MapTo<GTTblSystemEnv, GTTblSystemEnvDto>(item));
            return item;
        }

        /// <summary>
        /// Each right starts with the text value "0".
        /// </summary>
        private static GTRightRightGroupAssociation CreateRightRightAssoc(long intRightGroupId, long id)
        {
            return new GTRightRightGroupAssociation
            {
                IntRightGroupId = intRightGroupId,
                IntRightId = id,
                TxtValue = "0"
            };
        }

        /// <summary>
        /// Adds one association for each right id from 0 through 9 (ten rows) to the given right
        /// group, saves them all at once, then adds their DTOs to the cache.
        /// </summary>
        private void CreateUserRightAssociations(long intRightGroupId)
        {
            var r0 = CreateRightRightAssoc(intRightGroupId, 0L);
            var r1 = CreateRightRightAssoc(intRightGroupId, 1L);
            var r2 = CreateRightRightAssoc(intRightGroupId, 2L);
            var r3 = CreateRightRightAssoc(intRightGroupId, 3L);
            var r4 = CreateRightRightAssoc(intRightGroupId, 4L);
            var r5 = CreateRightRightAssoc(intRightGroupId, 5L);
            var r6 = CreateRightRightAssoc(intRightGroupId, 6L);
            var r7 = CreateRightRightAssoc(intRightGroupId, 7L);
            var r8 = CreateRightRightAssoc(intRightGroupId, 8L);
            var r9 = CreateRightRightAssoc(intRightGroupId, 9L);

            Entities.TblRightRightGroupAssociation.Add(r0);
            Entities.TblRightRightGroupAssociation.Add(r1);
            Entities.TblRightRightGroupAssociation.Add(r2);
            Entities.TblRightRightGroupAssociation.Add(r3);
            Entities.TblRightRightGroupAssociation.Add(r4);
            Entities.TblRightRightGroupAssociation.Add(r5);
            Entities.TblRightRightGroupAssociation.Add(r6);
            Entities.TblRightRightGroupAssociation.Add(r7);
            Entities.TblRightRightGroupAssociation.Add(r8);
            Entities.TblRightRightGroupAssociation.Add(r9);

            Entities.SaveChanges();

            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r0));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r1));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r2));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r3));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r4));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r5));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r6));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r7));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r8));
            Cache.TblRightRightGroupAssociationDto.Add(MapTo<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>(r9));
        }

        /// <summary>
        /// Tries the base name first, then appends " (0)", " (1)" and so on until searchFunction
        /// reports no match. The first suffix is 0, not 1. The callers' search functions count
        /// cached rows, so names are checked only against the cache.
        /// </summary>
        private static string GenerateNewName(string name, Func<string, int> searchFunction)
        {
            var newName = name;
            var i = 0;
            while (searchFunction.Invoke(newName) > 0)
            {
                newName = name + $" ({i})";
                i++;
            }
            return newName;
        }
        /// <summary>
        /// Walks the tree depth-first. Each child is linked to its parent's id, or to -1 when it
        /// has no parent. A node whose Id matches an existing row gets its AncestorId updated.
        /// Otherwise First throws, and the catch inserts a new row for the child's UnitId.
        /// </summary>
        private void SaveMultiUnitTree(GTTreeViewUnitItem parent)
        {
            foreach (var item in parent.Children)
            {
                long newParentId = item.Parent?.Id ?? -1;
                try
                {
                    var node = Entities.TblMultiUnitAggregation.First(x => x.IntId == item.Id);
                    node.AncestorId = newParentId;

                    Entities.SaveChanges();
                    // The saved row id is written back to item.Id before recursing. Descendants
                    // read item.Id through their Parent, so this order gives them the right
                    // ancestor.
                    item.Id = node.IntId;
                }
                catch
                {
                    var newEntry = new GTTblMultiUnitUnit
                    {
                        AncestorId = newParentId,
                        UnitId = item.UnitId,
                        IntId = 0
                    };

                    Entities.TblMultiUnitAggregation.Add(newEntry);
                    // The cache is set to null only when a row is inserted. Updating an existing
                    // AncestorId leaves the aggregation cache as it is.
                    Cache.MultiUnitAggregationDto = null;

                    Entities.SaveChanges();
                    item.Id = newEntry.IntId;
                }

                SaveMultiUnitTree(item);
            }
        }

        #endregion
    }
}
