/*
 * Base class for the database layer: it holds the open SutEntities for the selected database file,
 * serves cached DTO lists from GTDataBaseCache, and leaves every query and edit to derived classes
 * through abstract members. Database selection runs through messages and private helpers:
 * ChangeDatabase searches for a file or checks a given path, CheckFoundDbs or CheckMultipleDbs
 * picks one, and CreateEntities opens it and broadcasts GTDatabaseLoaded. Once admin mode is
 * signalled, save and pre-shutdown handlers are registered, and a GTDbAfterSaveMessage marks the
 * local file as changed. At shutdown the user may then copy the local file to the main sync
 * server's folder. CopyDbFromMain goes the other way: it overwrites the local file with the main
 * server's copy and reopens it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AutoMapper;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Comm;
using GARDENOR.Configurator.ViewModel;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Import;
using GARDENOR.Shared.Util;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using Shared.DB.Model;

namespace GARDENOR.Shared.DB
{
	/// <summary>
	/// Concrete subclasses supply the queries and edits, while this class owns which file is open,
	/// the cache getters and the save and shutdown flow shared by all of them.
	/// </summary>
	public abstract class GTAbstractDataBase : IGTDataBase
	{
		protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		internal const string Pwd = "<database-password>";
		/// <summary>
		/// Static, so one lock is shared by every instance; CreateEntities and CopyDbFromMain both
		/// take it, so only one of them can replace Entities at a time.
		/// </summary>
		private static readonly object Obj = new object();
		protected readonly object Lock = new object();
		/// <summary>
		/// The GetAll getters below return the cache's lists as they are, with no filtering and no
		/// database access.
		/// </summary>
		protected readonly GTDataBaseCache Cache;
		/// <summary>
		/// Set to true only by the GTDbAfterSaveMessage handler registered in admin mode. It is
		/// reset to false on every open, after CopyDbFromMain and after every SaveDb attempt,
		/// whether or not the copy succeeds. CopyDbBack reads it to decide whether to prompt.
		/// </summary>
		private bool _hasChanges;
		/// <summary>
		/// Re-entry guard for the save prompt. It is cleared only when the user picks the auxiliary
		/// button. After a yes or no answer it stays true, so a later GTPreShutdownMessage returns
		/// early, without a prompt and without invoking its callback.
		/// </summary>
		private bool _wasEntered;

		protected GTAbstractDataBase()
		{
			// Every GTDbSelectedMessage on the default messenger reopens Entities at the path it
			// carries, even while another database is open.
			Messenger.Default.Register<GTDbSelectedMessage>(this, CreateEntities);
			// The save and shutdown handlers are not wired until a GTAdminModeMessage arrives, so
			// outside admin mode changes are never tracked and never copied back.
			Messenger.Default.Register<GTAdminModeMessage>(this, RegisterShutdownHook);
			Cache = new GTDataBaseCache();
		}

		public abstract IEnumerable<long> GetAllChildUnits();

		/// <summary>
		/// Plain cache reads like this one reflect whatever the cache holds. Nothing here refreshes
		/// the cache after CreateEntities opens a different file.
		/// </summary>
		public List<GTTblComputerDto> GetAllComputer()
		{
			return Cache.TblComputerDto;
		}

		public List<GTTblComputergroupDto> GetAllComputerGroups()
		{
			return Cache.TblComputergroupDto;
		}

		public List<GARDENORLicServerDto> GetAllGardenorLicServer()
		{
			return Cache.TblGardenorLicServerDto;
		}

		public List<GTTblProjectEnvAddDto> GetAllProjectenvadd()
		{
			return Cache.TblProjectenvaddDto;
		}

		public List<GTTblProjectGroupDto> GetAllProjectGroup()
		{
			return Cache.TblProjectgroupDto;
		}

		public List<GTTblProjectGroupDetailsDto> GetAllProjectGroupDetails()
		{
			return Cache.TblProjectgroupdetailsDto;
		}

		public List<GTTblProjectRightsDto> GetAllProjectRights()
		{
			return Cache.TblProjectrightsDto;
		}

		public List<GTSyncServerDto> GetAllSyncServer()
		{
			return Cache.TblSyncserverDto;
		}

		public List<GTSyncServerEnvRelationDto> GetAllSyncServerRelation()
		{
			return Cache.TblSyncserverenvrelationDto;
		}

		public abstract IEnumerable<string> GetAllUnitTypes();

		public List<GTTblSystemEnvDto> GetAllSystemEnv()
		{
			return Cache.TblSystemenvDto;
		}

		public List<GTTblSystemEnvAddDto> GetAllSystemEnvAdd()
		{
			return Cache.TblSystemenvaddDto;
		}

		public List<GTTblUserDto> GetAllUser()
		{
			return Cache.TblUserDto;
		}

		public List<GTCreoProjectDto> GetAllProjects()
		{
			return Cache.TblProjectDto;
		}

		public List<GTRightRightGroupAssociationDto> GetAllRightGroupsRights()
		{
			return Cache.TblRightRightGroupAssociationDto;
		}

		public List<GTUserRightGroupAssociationDto> GetAllUserRightGroups()
		{
			return Cache.TblUserRightGroupAssociationDto;
		}

		public List<GTRightGroupsDto> GetAllRightGroups()
		{
			return Cache.TblRightGroupDto;
		}

		public List<GTShadowUserDto> GetAllShadowUsers()
		{
			return Cache.TblShadowUserDto;
		}

		public List<GTLdapQueryDto> GetAllLdapQuery()
		{
			return Cache.TblLdapQueryDto;
		}

		public List<GTTblGardenorStatusDto> GetAllGardenorStati()
		{
			return Cache.TblGardenorStatusDto;
		}

		public abstract bool HasLdapQueries();

		public List<GTTblAccessGroupDto> GetAllAccessGroups()
		{
			return Cache.TblAccessGroupDto;
		}

		public List<GTTblAccessGroupMemberDto> GetAllGroupMembers()
		{
			return Cache.TblAccessGroupMembersDto;
		}

		public List<GTTblAccessGroupUsageDto> GetAllAccessGroupUsages()
		{
			return Cache.TblAccessGroupUsageDto;
		}

		public abstract List<GTTblCustomProjectGroupAssociationDto> GetProjectGroupingAssoc();

		public abstract bool CheckFreeStyleProjectName(string prjName, bool isNew = false);

		public abstract List<GTTreeViewUnitItemDto> GetAllRootUnits();

		public abstract IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForUnit(long currentUnitIntId);

		/// <summary>
		/// Runs only when CopyDbBack sees unsaved changes. It asks the user, through a three-button
		/// dialog, whether to copy the database to the server before the application closes.
		/// </summary>
		private void AskSaveDataBase(GTPreShutdownMessage obj)
		{
			if (_wasEntered)
				return;
			_wasEntered = true;
			Messenger.Default.Send(new
				GTAskUserMessage("Dialog_Database_Changed",
					"Dialog_Database_Changed_Save",
					MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
					ret =>
					{
						switch (ret)
						{
							// Auxiliary (abort) button: the guard is cleared so the next shutdown
							// attempt prompts again. Neither the callback nor StopShutdown is
							// touched here.
							case MessageDialogResult.FirstAuxiliary:
								_wasEntered = false;
								break;

							case MessageDialogResult.Affirmative:
								// Yes button: the same copy that a GTSaveDatabaseMessage triggers.
								// The continuation below decides whether shutdown proceeds.
								SaveDb(
									new GTSaveDatabaseMessage((result, error) =>
									{
										// Project validation is started on a new thread whether
										// the copy succeeded or failed, before the result is
										// checked.
										new Thread(GTCommSender.SendValidateProjectsStarter).Start();
										// On a failed copy a second yes/no dialog asks whether to
										// close anyway. Any answer except yes sets StopShutdown,
										// and the callback is invoked either way so the shutdown
										// sequence can read that flag.
										if (!result)
											Messenger.Default.Send(new
												GTAskUserMessage("Dialog_Error_CopyDatabase",
													"Dialog_Close_Anyway", MessageDialogStyle.AffirmativeAndNegative,
													res =>
													{
														if (res != MessageDialogResult.Affirmative)
															obj.StopShutdown = true;
														obj.InvokeCallback();
													}, GTAskUserMessage.YesNoDialogSettings));
										else
											obj.InvokeCallback();
									}));
								break;

							// No button, or any other result: shutdown continues at once, and the
							// local changes are not copied to the server.
							default:
								obj.InvokeCallback();
								break;
						}
					}, GTAskUserMessage.YesNoAbortDialogSettings));
		}

		/// <summary>
		/// Given the database files found and the directory they were searched in, this opens the
		/// preferred file or reports that none exists.
		/// </summary>
		private void CheckFoundDbs(IReadOnlyList<string> list, string dbDir)
		{
			// The expected file is sut.db under configuration\database. For example, dbDir C:\App
			// gives C:\App\configuration\database\sut.db, while a dbDir already ending in
			// configuration\database just gets sut.db appended.
			var path = dbDir.EndsWith("configuration\\database")
				? Path.Combine(dbDir, "sut.db")
				: Path.Combine(dbDir, @"configuration\database", "sut.db");
			// When nothing is found, the expected directory is created if missing and an error is
			// logged. No database is opened, so Entities and DatabasePath keep their previous
			// values.
			if (list == null || list.Count == 0)
			{
				if (!GTFileUtil.DirectoryExists(Path.GetDirectoryName(path)))
					Directory.CreateDirectory(Path.GetDirectoryName(path) ?? throw new InvalidOperationException());
				Logger.Error("No database found");
				return;
			}

			if (list.Count >= 1)
			{
				// The expected sut.db path is preferred when the search returned it; otherwise the
				// first entry in the list is used.
				if (!list.Contains(path))
					path = list[0];
				Logger.Info("Found database {0}", path);
				// CreateEntities joins Path and Db with Path.Combine. When path is rooted,
				// Path.Combine returns it unchanged, so the file chosen here is the one that gets
				// opened.
				CreateEntities(new GTDbSelectedMessage(dbDir, path, 0));
			}
		}

		/// <summary>
		/// Opens an explicitly chosen file, or falls back to searching its directory when the file
		/// is not there.
		/// </summary>
		private void CheckMultipleDbs(string dbFile)
		{
			// The same file name, looked up in the user app folder for the current stage; it falls
			// back to sut.db when the name cannot be taken from dbFile.
			var path = Path.Combine(GTStageUtil.GetUserAppFolderWithStage(true), Path.GetFileName(dbFile) ?? "sut.db");
			// The directory is searched only when neither dbFile nor the copy in the user app
			// folder exists. If only that copy exists, dbFile itself is still what gets opened
			// below.
			if (!File.Exists(dbFile) && !File.Exists(path))
			{
				var dbDir = Path.GetDirectoryName(dbFile);
				var dbList = GTDataBaseUtil.SearchDirectory(dbDir);
				CheckFoundDbs(dbList, dbDir);
			}
			else
			{
				// CreateEntities sets DatabasePath again, from the directory and file name split
				// back out of dbFile.
				DatabasePath = dbFile;
				CreateEntities(new GTDbSelectedMessage(Path.GetDirectoryName(dbFile), Path.GetFileName(dbFile), 0));
			}
		}

		/// <summary>
		/// Without an explicit file, the standard locations are searched, and the default database
		/// folder is passed as the directory in which the expected sut.db is looked for.
		/// </summary>
		private void CheckMultipleDbs()
		{
			Logger.Info("Searching for database");
			var dbList = GTDataBaseUtil.SearchForDBs();
			var path = GTAppUtil.GetDatabaseFolder(null,false);
			CheckFoundDbs(dbList, path);
		}

		/// <summary>
		/// Pre-shutdown handler, registered only in admin mode. Without unsaved changes shutdown
		/// continues right away; otherwise the user is asked first.
		/// </summary>
		private void CopyDbBack(GTPreShutdownMessage obj)
		{
			if (_hasChanges)
				AskSaveDataBase(obj);
			else
				obj.InvokeCallback();
		}

		/// <summary>
		/// Handler for GTDbSelectedMessage, also called directly by the search helpers. It opens
		/// the file and announces the new database.
		/// </summary>
		private void CreateEntities(GTDbSelectedMessage message)
		{
			lock (Obj)
			{
				var path = Path.Combine(message.Path, message.Db);
				DatabasePath = path;
				Logger.Debug("Set database path {0}", path);
				// A new entities object is created without closing the previous one here.
				// ChangeDatabase(string) closes the old one before it gets this far.
				Entities = SutEntities.Create(GTFileUtil.NormalizePath(path));
				// A freshly opened file has no local changes that still need copying to the
				// server.
				_hasChanges = false;
				try
				{
					// Exceptions thrown by GTDatabaseLoaded handlers are logged and not rethrown,
					// so the new path and entities stay in place and the lock is released
					// normally.
					Messenger.Default.Send(new GTDatabaseLoaded(DatabasePath, message.Throttle, message.Callback));
				}
				catch (Exception e)
				{
					Logger.Error(e);
				}
			}
		}

		/// <summary>
		/// Full path of the file currently open. CheckMultipleDbs(string), CreateEntities and,
		/// indirectly, CopyDbFromMain depend on it; SaveDb and SaveBeforeUpgrade use it as the copy
		/// source.
		/// </summary>
		public string DatabasePath { get; private set; }

		public abstract bool CheckProjectName(string prjName, bool isNew = false);

		public abstract bool CheckRightGroupName(string grpName, bool isNew = false);

		public abstract GTTblComputergroupDto GetComputerGroup(long id);

		public abstract GTTblComputergroupDto GetComputerGroupForCurrentMachine();

		public abstract IEnumerable<GTSimpleGroupDto> GetComputerGroupsAsList();

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetComputerGroupsEntriesAsList(long id);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetNamedComputerGroupsEntriesAsList(long id);

		public abstract IEnumerable<GTProjectGroupingDto> GetProjectGrouping();

		public abstract IEnumerable<GTTblSystemEnvAddDto> GetEnvSettings(long systemEnvId);

		public abstract IEnumerable<GTTblProjectEnvAddDto> GetPrjEnvSettings(long prjId);

		public abstract List<GTSyncServerDto> GetSyncServers();

		public abstract Dictionary<string, List<GTCreoProjectDto>> GetProjectForUser(string userName);

		public abstract GTTblUserDto GetUserById(long userId);

		public abstract GTTblUserDto GetUserByName(string userName);

		public abstract long CountProjectConfigRights();

		public abstract IEnumerable<GTRightRightGroupAssociationDto> GetRightGroupRights(long groupId);

		public abstract List<GTTblUserDto> GetUsersForProjectGroup(GTTblProjectGroupDto group);

		public abstract GTTblUserGroupDto GetUserGroup(long id);

		public abstract GTTblUserGroupDto GetUserGroupForCurrentUser();

		public abstract IEnumerable<GTTblUserGroupDto> GetAllUserGroup();

		public abstract IEnumerable<GTSimpleGroupDto> GetUserGroupsAsList();

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetUserGroupsEntriesAsList(long id);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetNamedUserGroupsEntriesAsList(long id);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetRightGroupsEntriesAsList(GTRightGroupsDto group);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInUnitAsList();

		public abstract IEnumerable<string> GetChildTypes(long id);

		public abstract IEnumerable<GTPsfKeyUsageDto> GetPsfKeyForProject(long id, GTAccessGroupType type);

		public abstract IEnumerable<GTRightRightGroupAssociationDto> GetUserRightsForComputer(string name);

		public abstract IEnumerable<GTRightRightGroupAssociationDto> GetUserRightsForLdap();

		public abstract IEnumerable<GTCreoLicFilesDto> GetAllPsfKeys();

		public abstract IEnumerable<GTPsfKeyUsageDto> GetPsfKeyUsage(long id, GTAccessGroupType type);

		public abstract IEnumerable<GTRightGroupsDto> GetRightGroupsForUser(string name);

		public abstract GTFreeStyleProjectDto GetFreeStyleProjectById(long id);

		public abstract GARDENORLicServerDto GetCurrentLicServers();

		public abstract bool CheckChildUnitIsInTree(long ancestorId, long unitId);

		public abstract List<GTMultiUnitAggregationDto> CheckChildUnitIsLeaf(long intId);

		public abstract List<GTTblProjectGroupDto> GetProjectGroupForProject(long pid);

		public abstract IEnumerable<GTUnitDto> GetAllUnits();

		public abstract GTUnitDto GetUnitGroup(long configGroupId);

		public abstract bool CheckEveryoneForProject(long intProjectId, GTProjectType prjType);

		public abstract GTShadowUserDto GetShadowUser(string sid);

		public abstract IEnumerable<GTLdapQueryDto> GetLdapQueries(long groupId);

		public abstract IEnumerable<GTTblUserDto> GetUsersForUnit(long unitId);

		public abstract IEnumerable<string> GetLdapForUnit(long unitId);

		public abstract IEnumerable<GTTblComputerDto> GetComputerForUnit(long unitId);

		public abstract IEnumerable<GTTblAccessGroupDto> GetAllAuthorizationGroupViewModel();

		public abstract GTTblAccessGroupDto GetAccessGroupForGroup(long unitIntId, GTAccessGroupType unit);

		public abstract void AddUserToProjectGroup(long id, GTSimpleGroupDto @group);

		public abstract void CopyProjectEnvSettings(long origProjectId, long copyProjectId);

		public abstract GTCreoLicServerDto CreateCreoLicServer();

		public abstract GTTblProjectGroupDto CreateProjectGroup();

		public abstract GTRightGroupsDto CreateRightGroup(string newName);

		public abstract void CreateSystemEnv();

		public abstract GTTblComputergroupDto CreateComputerGroup(string name = null, string comment = null);

		public abstract GTTblUserGroupDto CreateUserGroup(string name = null, string comment = null);

		public abstract void ImportCmps(IEnumerable<GTImportCmp> cmpList);

		public abstract void ImportUsers(IEnumerable<GTImportUsr> usrList);

		public abstract void RemoveFromMultiUnitTree(GTTreeViewUnitItem itemToRemove);

		public abstract void SaveMultiUnitTree(GTUnitTreeViewModel model);

		public abstract void AddUnitToRoot(GTConfigGroup g);

		public abstract GTProjectGroupingDto CreateProjectGrouping();

		public abstract void AddSyncServerToGroup(GTSyncServerDto srv, long groupId, GTAccessGroupType groupType);

		public abstract GTUnitDto CreateUnit(string name, string comment, string configFolder);

		public abstract GTShadowUserDto CreateShadowUser(GTShadowUserDto shadowUser);

		public abstract void CopyProjectPsfSettings(long origProjectId, long copyProjectId, GTAccessGroupType accessType);

		public abstract GTTblAccessGroupDto CreateAccessGroup();

		public abstract GTCreoLicFilesDto CreatePsfKey();

		public abstract void RemoveComputerFromGroup(long id);

		public abstract void RemoveComputerFromRole(long cid, long rid);

		public abstract void RemoveUserFromGroup(long id);

		public abstract void RemoveUserFromRole(long uid, long rid);

		public abstract void DeleteProjectGrouping(GTProjectGroupingDto key);

		public abstract void RemoveProjFromGrouping(GTProjectGroupingDto currentGrouping, IGTGenericProject selectedPrj);

		public abstract void RemoveSyncServerFromGroup(long id, long groupId, GTAccessGroupType groupType);

		public abstract void RemoveUserFromRightGroup(long userId, long groupId);

		public abstract void RemoveUserFromProjectGroup(long id, GTSimpleGroupDto @group);

		public abstract void DeleteRightGroup(long groupId);

		public abstract void DeleteSyncServer(long srvIntId);

		public abstract void ClearComputerGroups();

		public abstract void ClearComputers();

		public abstract void ClearUserGroups();

		public abstract void ClearUsers();

		public abstract void DeleteComputer(long id);

		public abstract void DeleteComputerGroup(long id);

		public abstract void DeleteCreoLicServer(GTCreoLicServerDto key);

		public abstract bool DeleteEnvSetting(GTTblSystemEnvAddDto itemToDelete);

		public abstract bool DeletePrjEnvAddSetting(GTTblProjectEnvAddDto itemToDelete);

		public abstract void DeleteProjectGroup(long id);

		public abstract GTCreoProjectDto DeleteProjectById(long id);

		public abstract GTFreeStyleProjectDto DeleteFreeStyleProjectById(long id);

		public abstract GTCreoProjectDto DeleteProjectByName(string projectName);

		public abstract void DeleteUser(long id);

		public abstract void DeleteUserGroup(long id);

		public abstract void DeleteUnit(long groupId);

		public abstract void DeleteAccessGroup(GTTblAccessGroupDto groupToDelete);

		public abstract void DeleteQueryString(GTLdapQueryDto entry);

		public abstract void DeletePsfKey(GTCreoLicFilesDto key);

		public abstract GTProjectGroupingDto SaveProjectGrouping(GTProjectGroupingDto g);

		public abstract void AddComputerToGroup(long id, GTSimpleGroupDto group);

		public abstract void AddNamedComputerToGroup(long id, long groupId);

		public abstract GTSimpleGroupEntryDto SaveComputer(GTSimpleGroupEntryDto element);

		public abstract GTTblComputergroupDto SaveComputerGroup(GTTblComputergroupDto compGroup);

		public abstract GTTblSystemEnvAddDto SaveEnvSetting(GTTblSystemEnvAddDto itemToSave);

		public abstract void SavePosToProjectGrouping(long pId, int groupType, long groupId, int pos);

		public abstract GTTblProjectEnvAddDto SavePrjEnvAddSetting(GTTblProjectEnvAddDto itemToSave);

		public abstract GTSimpleGroupEntryDto SaveUser(GTSimpleGroupEntryDto element);

		public abstract GTTblUserGroupDto SaveUserGroup(GTTblUserGroupDto userGroup);

		public abstract void UpdateShadowUser(GTSimpleGroupEntryDto ctx);

		public abstract void SaveUnitGroup(GTUnitDto unit);

		public abstract GTLdapQueryDto SaveLdapQuery(GTLdapQueryDto query, long groupId, bool isLocked);

		public abstract void AddUserToGroup(long id, GTSimpleGroupDto group);

		public abstract void AddUserToRightGroup(long id, GTRightGroupsDto group);

		public abstract void ModifyRightGroup(GTRightGroupsDto group);

		public abstract void ModifyGroupRightRight(long groupId, int rightId, string value);

		public abstract GTCreoProjectDto SaveProject(GTCreoProjectDto tblProject);

		public abstract GTFreeStyleProjectDto SaveFreeStyleProject(GTFreeStyleProjectDto project);

		public abstract void SaveProjectGroup(GTTblProjectGroupDto group);

		public abstract GTSyncServerDto SaveSyncServer(GTSyncServerDto tblSyncServer);

		public abstract GTTblSystemEnvDto SaveSystemEnv(GTTblSystemEnvDto tblSystemEnv);

		public abstract GARDENORLicServerDto SaveGardenorLicServer(GARDENORLicServerDto tblLicServer);

		/// <summary>
		/// Any failure while searching for or opening a database is logged and answered with a
		/// GTShutdownMessage broadcast instead of being rethrown.
		/// </summary>
		public void ChangeDatabase()
		{
			try
			{
				CheckMultipleDbs();
			}
			catch (Exception e)
			{
				Logger.Error(e);
				Messenger.Default.Send(default(GTShutdownMessage));
			}
		}

		/// <summary>
		/// The current entities are closed and dropped before the new file is checked. Errors while
		/// closing are swallowed so the switch still goes ahead.
		/// </summary>
		public void ChangeDatabase(string dbFile)
		{
			if (Entities != null)
			{
				try
				{
					Entities.Close();
				}
				catch
				{
					// ignored
				}

				Entities = null;
			}

			// The path is normalized here, before the existence checks and before CreateEntities,
			// which normalizes it again when opening.
			CheckMultipleDbs(GTFileUtil.NormalizePath(dbFile));
		}

		/// <summary>
		/// Copies the current database into a backup folder ahead of an upgrade. Every error is
		/// swallowed, so the caller gets no sign that the backup failed.
		/// </summary>
		public void SaveBeforeUpgrade()
		{
			try
			{
				// First throws when no sync server is marked as main. The outer catch then skips
				// the backup entirely instead of falling back to the local folder.
				var main = GTGlobals.GetSyncServer.First(x => x.IsMain);
				// The backup goes under the main server's path only when that server has a path
				// and is active; otherwise it goes to the backup folder derived from DatabasePath.
				var path = main?.TxtPath != null && main.Active == GTYesNo.Yes
					? GTAppUtil.GetDatabaseBackupFolder(main.TxtPath, true)
					: GTAppUtil.GetDatabaseBackupFolder(DatabasePath, false);
				SutEntities.CopyDbToServer(DatabasePath, path, true);
			}
			catch
			{
				// ignored
			}
		}

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllComputerAsList();

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllComputerNotInGroupAsList(GTSimpleGroupDto group);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllNamedComputerNotInGroupAsList(long groupId);

		public abstract IEnumerable<GTSimpleProjectDto> GetAllProjectsNotInProjectGroup(GTSimpleGroupDto group);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllUsersAsList();

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInGroupAsList(GTSimpleGroupDto group);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllNamedUsersNotInGroupAsList(long groupId);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInRightGroupAsList(GTRightGroupsDto group);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetAllUsersNotInProjectGroupAsList(GTSimpleGroupDto group);

		public abstract IEnumerable<GTConfigGroup> GetConfigGroups();

		public abstract IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForComputer(string machineName);

		public abstract IEnumerable<GTRightGroupsDto> GetRightGroups();

		public abstract IEnumerable<GTTblSystemEnvAddDto> GetEnvSettingsForUser(string userName);

		public abstract GTCreoProjectDto GetProjectById(long id);

		public abstract GTCreoProjectDto GetProjectByProjectName(string text);

		public abstract GTTblProjectGroupDto GetProjectGroup(long id);

		public abstract IEnumerable<GTSimpleGroupEntryDto> GetProjectGroupEntriesAsList(long id);

		public abstract IEnumerable<GTSimpleGroupDto> GetProjectGroupsAsList();

		public abstract IEnumerable<GTSimpleProjectDto> GetProjectGroupsEntriesAsList(long groupId);

		public abstract IEnumerable<GTRightRightGroupAssociationDto> GetUserRights(string userName);

		public abstract IEnumerable<GTRightRightGroupAssociationDto> GetEverybodyRights();

		public abstract List<GTCreoProjectDto> GetProjects();

		public abstract List<GTTblCustomProjectGroupAssociationDto> GetProjectsForCustomGroup(long customGroupId);

		public abstract IEnumerable<GTSimpleProjectDto> GetProjectsForCustomGroupAsSimpleGroup(long groupIntId);

		public abstract GTSyncServerDto GetSyncServer(long id);

		/// <summary>
		/// Replaced by CreateEntities and CopyDbFromMain, and set to null by ChangeDatabase(string)
		/// until a new file is opened.
		/// </summary>
		internal global::Shared.DB.Model.SutEntities Entities { get; set; }

		public abstract List<GTSyncServerEnvRelationDto> GetSyncServerEnvByEnvId(long intSystemEnvId);

		public abstract GTSyncServerEnvRelationDto GetSyncServerRelation(long intId, long intSystemEnvId);

		public abstract List<GTTblSystemEnvDto> GetSysEnvs();

		public abstract GTTblSystemEnvDto GetSystemEnv(long id);

		public abstract GTTblSystemEnvDto GetSystemEnvForComputer(string machineName);

		public abstract GTTblSystemEnvDto GetSystemEnvForUser(string userName);

		public abstract IEnumerable<GTTblUserGroupDto> GetUserGroups();

		public abstract bool UsernameExists(long ownId, string name);

		public abstract IEnumerable<GTSyncServerDto> GetSyncServerNotInGroup(long groupId,
			GTAccessGroupType groupType);

		public abstract IEnumerable<GTSyncServerAggregationDto> GetSynchSerForGroup(long id, GTAccessGroupType type);

		public abstract bool ComputerNameExists(long ownId, string name);

		public abstract List<GTFreeStyleProjectDto> GetFreeStyleProjects();

		public abstract List<GTTblCustomProjectGroupAssociationDto> GetGroupsForGrouping(long id, int projectType);

		public abstract GARDENORLicServerDto GetGardenorLicServer(long envId);

		/// <summary>
		/// Overwrites the local database file with sut.db from the main server's database folder,
		/// then reopens it. It holds the shared static lock so it cannot interleave with
		/// CreateEntities.
		/// </summary>
		public void CopyDbFromMain()
		{
			lock (Obj)
			{
				GTSyncServerDto main;
				try
				{
					// Unlike SaveBeforeUpgrade, a missing main server is caught right here and
					// treated the same as a main server without a path.
					main = GTGlobals.GetSyncServer.First(x => x.IsMain);
				}
				catch
				{
					main = null;
				}

				// With no main server, no server path or no file on the server, the method
				// returns, leaving the local file and Entities unchanged.
				if (main?.TxtPath == null)
					return;
				var file = Path.Combine(GTAppUtil.GetDatabaseFolder(main.TxtPath, true), "sut.db");
				if (!File.Exists(file))
					return;
				// The server copy is written over DatabasePath before the entities are recreated,
				// so the new Entities read the copied file.
				GTFileUtil.Copy(file, DatabasePath);
				Entities = SutEntities.Create(GTFileUtil.NormalizePath(DatabasePath));
				// The local file now matches the server, so there is nothing pending to copy back.
				_hasChanges = false;
				try
				{
					// Announced with throttle 0 and no callback, unlike CreateEntities, which
					// forwards both from the selecting message.
					Messenger.Default.Send(new GTDatabaseLoaded(DatabasePath, 0, null));
				}
				catch (Exception e)
				{
					Logger.Error(e);
				}
			}
		}

		/// <summary>
		/// Cache-backed like the other GetAll getters, covering the Creo license file and license
		/// server tables.
		/// </summary>
		public List<GTCreoLicFilesDto> GetAllCreoLicFiles()
		{
			return Cache.TblCreoLicFilesDto;
		}

		public List<GTCreoLicServerDto> GetAllCreoLicServer()
		{
			return Cache.TblCreoLicServerDto;
		}

		/// <summary>
		/// Converts a value between types through the shared mapper in GTGlobals, so only type
		/// pairs configured there map successfully. Derived classes use it to turn entity rows into
		/// DTOs.
		/// </summary>
		protected internal static T MapTo<S, T>(S src)
		{
			return GTGlobals.Mapper.Map<S, T>(src);
		}

		private void RegisterShutdownHook(GTAdminModeMessage o)
		{
			// Each active message registers all three handlers again on the default messenger.
			if (o.Active)
			{
				Messenger.Default.Register<GTPreShutdownMessage>(this, CopyDbBack);
				Messenger.Default.Register<GTSaveDatabaseMessage>(this, SaveDb);
				Messenger.Default.Register<GTDbAfterSaveMessage>(this, obj => _hasChanges = true);
			}
			else
			{
				// Leaving admin mode removes only the pre-shutdown hook. The save handler and
				// change tracking registered above stay in place.
				Messenger.Default.Unregister<GTPreShutdownMessage>(this);
			}
		}

		/// <summary>
		/// Copies the local database to the main sync server's folder and reports the outcome
		/// through the message callback. It handles GTSaveDatabaseMessage and is also called
		/// directly from the save prompt.
		/// </summary>
		private void SaveDb(GTSaveDatabaseMessage obj)
		{
			try
			{
				GTSyncServerDto main;
				try
				{
					// A missing main server is caught and treated as having no server path, so the
					// copy below falls back to DatabasePath.
					main = GTGlobals.GetSyncServer.First(x => x.IsMain);
				}
				catch
				{
					main = null;
				}

				// The target is the main server's database folder when that server has a path;
				// whether it is active is not checked here. Without a path, DatabasePath is passed
				// as both source and target.
				var success = SutEntities.CopyDbToServer(DatabasePath,
					main?.TxtPath != null ? GTAppUtil.GetDatabaseFolder(main.TxtPath, true) : DatabasePath, false);
				// Cleared before the result is checked, so a failed copy still stops CopyDbBack
				// from prompting at the next shutdown.
				_hasChanges = false;
				// The message may be null, in which case the copy still happens but nobody is told
				// the result. An empty error string signals success.
				if (success)
					obj?.Execute(true, string.Empty);
				else
					obj?.Execute(false, "Database could not be written to server!");
			}
			catch (Exception e)
			{
				// Exceptions are logged only at debug level and reported to the caller through the
				// same failure text as a copy that returned false.
				Logger.Debug(e);
				obj?.Execute(false, "Database could not be written to server!");
			}
		}

		public abstract void MakeAdvancedExtensions();

		public abstract GTTblAccessGroupUsageDto SaveAccessGroupForGroup(long userId, GTTblAccessGroupDto accessGroup,
			GTAccessGroupType type);

		public abstract void UpdateAccessGroup(GTTblAccessGroupDto currentGroup);
		public abstract void UpdateCreoLicServer(GTCreoLicServerDto creoLicServerDto);

		public abstract void UpdateCreoPsfFile(GTCreoLicFilesDto psf);

		public abstract void AddPsfToProject(GTPsfKeyUsageDto psfKeyUsageDto);

		public abstract void RemovePsfFromProject(GTPsfKeyUsageDto psfKeyUsageDto);

		public abstract void AddPsfToGroup(GTPsfKeyUsageDto psfKeyUsageDto);

		public abstract void RemovePsfFromGroup(GTPsfKeyUsageDto psfKeyUsageDto);
		public abstract void AddNamedUserToGroup(long id, long groupId);

		public abstract void AddLdapToGroup(long id, long groupId);

		public abstract GTCreoLicServerDto GetPtcLicServerById(long? id);

		public abstract void AddProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group);

		public abstract void CopyProjectGroupSettings(long templateId, long newProjectId, GTProjectType prjType);

		public abstract IEnumerable<string> GetComputerForProject(long intProjectId, GTProjectType prjType);

		public abstract IEnumerable<string> GetLdapQueriesForProject(long intProjectId, GTProjectType prjType);

		public abstract IEnumerable<string> GetUsersForProject(long intProjectId, GTProjectType prjType);

		public abstract void RemoveProjectToProjectGroup(long id, GTProjectType prjType, GTSimpleGroupDto group);

		public abstract void AddProjectToGrouping(long id, GTProjectType projectType, GTProjectGroupingDto group);

		public abstract IEnumerable<GTTreeViewUnitItemDto> GetChildUnits(long id);

		public abstract GTTreeViewUnitItemDto GetChildUnit(long ancestorId, long level);
	}
}
