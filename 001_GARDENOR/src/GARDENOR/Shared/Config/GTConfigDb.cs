/*
 * Keeps the app's local settings in an SQLite database under the user's stage folder, reached
 * through the lazily built Instance singleton. The constructor picks or builds the database file,
 * then subscribes to sync, project-start and app-status messages, whose handlers record the last
 * sync time, per-project start counts and the NO_SYNC flag. Public methods read and write the
 * other tables (customizations, fail-safe license tokens, LDAP group answers, last units, sync
 * server, read messages) while holding the shared static Lock. Analysis records are also held in
 * two in-memory lists that load from the database on first use and are then updated by this
 * class's own writes.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Properties;
using GARDENOR.Shared.Config.Model;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Util;
using NLog;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.Config {
	public class GTConfigDb {
		private const string GardenorConfigDb = "gardenorConf.db";
		/// <summary>
		/// If this file exists at startup, it replaces gardenorConf.db.
		/// </summary>
		private const string GardenorConfigDb2 = "gardenorConf2.db";
		/// <summary>
		/// Key of the TblConfig row that holds the time of the last successful sync.
		/// </summary>
		private const string LastSync = "LastSync";
		/// <summary>
		/// Key of the TblConfig row whose presence means sync is paused; its value is always
		/// written as "1".
		/// </summary>
		private const string NoSync = "NO_SYNC";

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Guards the context and both cached lists; methods hold it across a whole read or write
		/// so their SaveChanges calls do not interleave.
		/// </summary>
		private static readonly object Lock = new object();

		private static GTConfigDb _instance;

		/// <summary>
		/// Cache of TblCreoPrjAnalysis, null until first needed; SearchAnalysisContext answers from
		/// it without querying the database.
		/// </summary>
		private List<GTCreoPrjAnalysis> _creoAnalysis;

		private GTConfigContext _entities;

		/// <summary>
		/// Cache of TblProtkDatEntries, loaded lazily; only InitEntities and
		/// RemoveFromProtkDatContext touch it here.
		/// </summary>
		private List<GTProtkDatEntries> _protkAnalysis;

		private GTConfigDb() {
			// Both paths sit in the same stage-specific user folder; the second name is the
			// replacement candidate checked below.
			var file = Path.Combine(GTStageUtil.GetUserAppFolderWithStage(true), GardenorConfigDb);
			var file2 = Path.Combine(GTStageUtil.GetUserAppFolderWithStage(true), GardenorConfigDb2);

			// These three handlers let sync results, project starts and the sync-pause state reach
			// the database without callers using this class directly.
			Messenger.Default.Register<GTSuccessSyncMessage>(this, AddLastSync);
			Messenger.Default.Register<GTProjectStartMessage>(this, IncrementProjectStart);
			Messenger.Default.Register<GTAppStatusChangedMessage>(this, AfterAppStatusChanged);

			try {				
				// Only gardenorConf2 present: it is renamed to the main name. Neither present: an empty
				// template is written and encrypted. Both present: gardenorConf2 wins and the old file
				// is deleted.
				if (!File.Exists(file)) {
					Logger.Info("config.db {0} not found.", file);
					if (File.Exists(file2)) {
						Logger.Info("Found gardenorConf2 / using gardenorConf2");
						File.Move(file2, file);
					} else {
						Logger.Info("Create new config.db {0}.", file);						
						File.WriteAllBytes(file, Resources.empty);
						EncryptDb(file);
					}
				} else if (File.Exists(file2)) {
					File.Delete(file);
					File.Move(file2, file);
				}
				_entities = GTConfigContext.Create(GTFileUtil.NormalizePath(file));
			} catch (Exception e) {
				Logger.Error(e);
				_entities = null;
				// Builds a fresh database. If the main file still exists, the new one goes to the
				// gardenorConf2 path, so the next start deletes the main file and swaps this one in.
				InitEntities(File.Exists(file) ? file2 : file);
			}
		}

		/// <summary>
		/// The first access builds the instance and so opens or creates the database file.
		/// </summary>
		public static GTConfigDb Instance => _instance ?? (_instance = new GTConfigDb());

		public void AddToAnalysisContext(GTCreoPrjAnalysis analysis) {
			// A non-zero Id means the row already exists, so the call becomes an update.
			if (analysis.Id != 0L) {
				ChangeAnalysisContext(analysis);
			} else {
				lock (Lock) {
					// The cache is loaded before the insert, because loading it after SaveChanges
					// would already include the new row and the Add below would list it twice.
					if (_creoAnalysis == null) {
						_creoAnalysis = _entities.TblCreoPrjAnalysis.ToList();
					}
					_entities.TblCreoPrjAnalysis.Add(analysis);
					_entities.SaveChanges();
					_creoAnalysis.Add(analysis);
				}
			}
		}

		/// <summary>
		/// Upserts one value per project and key: any existing rows for the pair, duplicates
		/// included, are deleted before the new row is added, so on success exactly one row holds
		/// the pair.
		/// </summary>
		public void AddToCustomContext(long pid, string key, string value) {
			lock (Lock) {
				var oldValueList = _entities.TblProjectCustom.Where(x => x.ProjectId == pid && x.Key == key).ToList();

				var newValue = new GTTblProjectCustom { Key = key, Value = value, ProjectId = pid };

				if (oldValueList.Count > 0) {
					_entities.TblProjectCustom.RemoveRange(oldValueList);
					_entities.SaveChanges();
				}

				_entities.TblProjectCustom.Add(newValue);
				_entities.SaveChanges();
			}
		}

		public void ChangeAnalysisContext(GTCreoPrjAnalysis analysis) {
			lock (Lock) {
				if (_creoAnalysis == null) {
					_creoAnalysis = _entities.TblCreoPrjAnalysis.ToList();
				}
				// Find returns the tracked row and SetValues copies the incoming values onto it.
				// The cached list then receives that tracked object, either replacing the old
				// entry or appended when IndexOf gives -1.
				var entity = _entities.TblCreoPrjAnalysis.Find(analysis.Id);
				var index = _creoAnalysis.IndexOf(entity);
				_entities.Entry(entity).CurrentValues.SetValues(analysis);
				_entities.SaveChanges();
				if (index != -1) {
					_creoAnalysis[index] = entity;
				} else {
					_creoAnalysis.Add(entity);
				}
			}
		}

		/// <summary>
		/// Consumes one fail-safe token for the given file. The first matching row is deleted and
		/// returned, then the count of tokens left for all files is broadcast and the FailSafe
		/// state is added. With no matching row, First throws, no message is sent and null is
		/// returned.
		/// </summary>
		public GTTblConfigHash CheckOutLicense(string file) {
			lock (Lock) {
				try {
					var res = _entities.TblConfigHash.First(x => x.File == file);
					_entities.TblConfigHash.Remove(res);
					_entities.SaveChanges();
					Messenger.Default.Send(new GTFailSafeStartsLeftMessage(_entities.TblConfigHash.ToList().Count));
					Messenger.Default.Send(new GTAddAppStatus(GTAppStates.FailSafe, null));
					return res;
				} catch {
					// ignored
				}
				return null;
			}
		}

		public bool ContainsSynFlag() {
			try {
				lock (Lock) {
					// True while at least one NO_SYNC row exists; any database error counts as no
					// flag.
					return _entities.TblConfig.Count(x => x.Key == NoSync) > 0;
				}
			} catch (Exception e) {
				Logger.Debug(e);
				return false;
			}
		}

		/// <summary>
		/// The key "gardenor_adv_ext" gets no tokens. Any other key replaces the whole stock. A failed
		/// clear does not stop generation.
		/// </summary>
		public void GenerateNewHashes(string key) {
			if (string.Equals(key, "gardenor_adv_ext")) {
				return;
			}

			lock (Lock) {
				try {
					Logger.Info("---------");
					Logger.Info("Prepare Failsafe License....");
					_entities.TblConfigHash.RemoveRange(_entities.TblConfigHash.ToList());
					_entities.SaveChanges();
					// Resets SQLite's autoincrement counter for the table, so the new tokens get
					// Ids from 1 again.
					_entities.Database.ExecuteSqlCommand("UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='TblConfigHash'");
				} catch (Exception e) {
					Logger.Error(e);
				}

				try {
					Logger.Info("\tGenerating Failsafe License");
					// i runs from 0 to 15 inclusive, giving 16 tokens, each a new GUID string of
					// 36 characters that fits the Hash column length.
					for (var i = 0; i <= 15; i++) {
						_entities.TblConfigHash.Add(new GTTblConfigHash { File = key, Hash = Guid.NewGuid().ToString() });
					}
					_entities.SaveChanges();
					Logger.Info("\tFailsafe License ready to use.");
				} catch (Exception e) {
					Logger.Error("\tERROR: Failed to generating Failsafe License.");
					Logger.Error(e);
				}
				Logger.Info("---------");
			}
		}

		public List<GTTblProjectCustom> GetCustomizations(long pid) {
			lock (Lock) {
				try {
					return _entities.TblProjectCustom.Where(x => x.ProjectId == pid).ToList();
				} catch {
					// ignored				
				}
				return new List<GTTblProjectCustom>(0);
			}
		}

		public long GetLastStartedProjectId() {
			lock (Lock) {
				try {
					// The row with the latest LastStartTime wins; an empty table makes First
					// throw, which yields -1.
					return _entities.TblProjectStarts.OrderByDescending(x => x.LastStartTime).Select(x => x.Pid).First();
				} catch {
					// ignored
				}
				return -1;
			}
		}

		public GTTblConfig GetLastSync() {
			lock (Lock) {
				// In Admin state the stored sync time is hidden and null is returned, which
				// matches AddLastSync writing nothing in that state.
				if (GTGlobals.AppStatus.Contains(GTAppStates.Admin)) {
					return null;
				}
				try {
					return _entities.TblConfig.First(x => x.Key == LastSync);
				} catch {
					// ignored
				}
				return null;
			}
		}

		public GTTblLastSyncServer GetLastSyncServer() {
			lock (Lock) {
				try {
					// SaveLastSyncServer clears this table before each insert, so First normally
					// sees the last saved server.
					return _entities.TblLastSyncServer.First();
				} catch {
					// ignored
				}
				return null;
			}
		}

		public long GetStartCount(long prjIntProjectid) {
			lock (Lock) {
				try {
					// A project that has never started has no row, so First throws and 0 is
					// returned.
					return _entities.TblProjectStarts.First(x => x.Pid == prjIntProjectid).Count;
				} catch {
					// ignored
				}
				return 0L;
			}
		}

		public bool IsValidLdapGroup(string query) {
			try {
				int res;
				lock (Lock) {
					// A query containing "DC=" in any case is treated as a distinguished name and
					// matched on Dn; anything else is matched on GroupName. For example
					// "cn=eng,dc=corp" checks Dn and "Engineers" checks GroupName, both ignoring
					// case in the current culture. A null query throws and the method returns
					// false.
					res = query.ToUpper().Contains("DC=") ? _entities.TblLdapResponses?.AsEnumerable().Count(x => string.Equals(x.Dn, query, StringComparison.CurrentCultureIgnoreCase)) ?? 0 : _entities.TblLdapResponses?.AsEnumerable().Count(x => string.Equals(x.GroupName, query, StringComparison.CurrentCultureIgnoreCase)) ?? 0;
				}
				return res > 0;
			} catch {
				// ignored
			}
			return false;
		}

		public List<GTTblLastUnits> LastUsedUnit() {
			lock (Lock) {
				try {
					// Ordered by Level, the same field SaveLastUsedUnit copies from each unit.
					return _entities.TblLastUnits.OrderBy(x => x.Level).ToList();
				} catch {
					// ignored
				}
				return new List<GTTblLastUnits>(0);
			}
		}

		public void MessageRead(string name, string messagePath, long length, DateTime lastWriteTime) {
			lock (Lock) {
				try {
					// The timestamp is stored as DateTime.ToString() text, the same form
					// CheckWasRead compares against, so a match needs both to run under the same
					// culture.
					_entities.TblReadMessages.Add(new GTTblReadMessage {
						LastChanged = lastWriteTime.ToString(),
						Length = length,
						MessagePath = messagePath,
						MessengerName = name
					});
					_entities.SaveChanges();
				} catch {
					// ignored
				}
			}
		}

		public void RefreshLdapResult(List<Principal> g) {
			// Null or empty input keeps the previous results instead of wiping them.
			if (g == null || !g.Any())
				return;
			lock (Lock) {
				var toRemove = _entities.TblLdapResponses.ToList();
				_entities.TblLdapResponses.RemoveRange(toRemove);
				_entities.SaveChanges();
				_entities.Database.ExecuteSqlCommand("UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='GTLdapResponses'");
				// Principals without a distinguished name are skipped, and a null Name is stored
				// as an empty string.
				var norms = g.Where(p => p.DistinguishedName != null);

				foreach (var p in norms) {
					_entities.TblLdapResponses.Add(new GTLdapResponses { Dn = p.DistinguishedName, GroupName = p.Name ?? string.Empty });
					Logger.Debug("Gruppe: {0}", p.DistinguishedName);
					Logger.Debug("Gruppen Name: {0}", p.Name);
				}

				_entities.SaveChanges();
			}
		}

		public void RemoveFromProtkDatContext(long analysisId) {
			lock (Lock) {
				if (_protkAnalysis == null) {
					_protkAnalysis = _entities.TblProtkDatEntries.ToList();
				}
				// The cache and the table both drop every entry with this AnalysisId.
				_protkAnalysis.RemoveAll(x => x.AnalysisId == analysisId);
				_entities.TblProtkDatEntries.RemoveRange(_entities.TblProtkDatEntries.Where(x => x.AnalysisId == analysisId));
				_entities.SaveChanges();
			}
		}

		public void RemoveUserCustomization(long pid, string key) {
			lock (Lock) {
				try {
					var res = _entities.TblProjectCustom.First(x => x.ProjectId == pid && x.Key == key);
					_entities.TblProjectCustom.Remove(res);
					_entities.SaveChanges();
				} catch {
					// ignored
				}
			}
		}

		public GTSyncServerDto SaveLastSyncServer(GTSyncServerDto syncServer) {
			lock (Lock) {
				try {
					_entities.TblLastSyncServer.RemoveRange(_entities.TblLastSyncServer.ToList());
					_entities.SaveChanges();
					_entities.Database.ExecuteSqlCommand("UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='TblLastSyncServer'");
				} catch {
					// ignored
				}

				// Destination and interval come from system environment 1. When that environment
				// is missing, it is created and an empty DTO is returned with nothing stored, so
				// the table stays empty after the clear above.
				var env = GTDataBase.GetInstance().GetSystemEnv(1);

				if (env == null) {
					GTDataBase.GetInstance().CreateSystemEnv();
					return new GTSyncServerDto();
				}

				_entities.TblLastSyncServer.Add(new GTTblLastSyncServer {
					ServerPath = syncServer.TxtPath,
					Destination = env.SyncDestinationResolved,
					SyncInterval = env.SyncInterval,
					CheckSumValid = (syncServer.CheckSumValidate == GTYesNo.Yes) ? (short)1 : (short)0
				});
				_entities.SaveChanges();
				return syncServer;
			}
		}

		public void SaveLastUsedUnit(IEnumerable<GTTreeViewUnitItemDto> units) {
			lock (Lock) {
				try {
					var toRemove = _entities.TblLastUnits.ToList();
					_entities.TblLastUnits.RemoveRange(toRemove);
					_entities.SaveChanges();
					_entities.Database.ExecuteSqlCommand("UPDATE SQLITE_SEQUENCE SET SEQ=0 WHERE NAME='GTTblLastUnits'");
					// Each unit becomes one row, and the previous list is replaced entirely. Any
					// failure is swallowed, which can happen after the old rows were already
					// removed.
					foreach (var x in
						units.Select(u =>
							new GTTblLastUnits {
								Level = u.Unit.Level,
								UnitId = u.IntId,
								Name = u.Unit.TxtUnitName
							})) {
						_entities.TblLastUnits.Add(x);
					}
					_entities.SaveChanges();
				} catch {
					// ignored
				}
			}
		}

		public GTCreoPrjAnalysis SearchAnalysisContext(string path) {
			lock (Lock) {
				if (_creoAnalysis == null) {
					_creoAnalysis = _entities.TblCreoPrjAnalysis.ToList();
				}
			}

			var res = _creoAnalysis.FirstOrDefault(x => x.Path == path);
			// Unknown paths return a new empty GTCreoPrjAnalysis rather than null.
			return res ?? new GTCreoPrjAnalysis();
		}

		public bool WasMessageRead(string msgName, string messagePath, long length, DateTime lastWriteTime) {
			try {
				List<GTTblReadMessage> l;
				lock (Lock) {
					l = _entities.TblReadMessages.ToList();
				}
				// The table is copied under the lock and searched outside it; any error counts as
				// not read.
				return l.Any(x => CheckWasRead(x, msgName, messagePath, length, lastWriteTime));
			} catch (Exception e) {
				Logger.Debug(e);
				return false;
			}
		}

		/// <summary>
		/// Updates the LastSync row, or inserts it when First throws because it is missing. Nothing
		/// is written in Admin state.
		/// </summary>
		private void AddLastSync(GTSuccessSyncMessage obj) {
			lock (Lock) {
				if (GTGlobals.AppStatus.Contains(GTAppStates.Admin)) {
					return;
				}
				try {
					var val = _entities.TblConfig.First(x => x.Key == LastSync);
					val.Value = obj.SyncTime;
					_entities.SaveChanges();
				} catch {
					_entities.TblConfig.Add(new GTTblConfig {
						Key = LastSync,
						Value = obj.SyncTime
					});
					_entities.SaveChanges();
				}
			}
		}

		private void AddSyncFlag() {
			try {
				// The check keeps a second NO_SYNC row from being added.
				if (ContainsSynFlag())
					return;
				lock (Lock) {
					var newVal = new GTTblConfig {
						Key = NoSync,
						Value = "1"
					};
					_entities.TblConfig.Add(newVal);
					_entities.SaveChanges();
				}
			} catch (Exception e) {
				Logger.Debug(e);
			}
		}

		private void AfterAppStatusChanged(GTAppStatusChangedMessage sender) {
			var propertyChangedEventArgs = sender.PropertyChangedEventArgs;
			// PropertyName holds the changed state as an integer string. Only a change of
			// SyncPaused is handled, and the current AppStatus decides whether the flag is added
			// or removed.
			var state = (GTAppStates)int.Parse(propertyChangedEventArgs.PropertyName);
			if (state != GTAppStates.SyncPaused)
				return;

			if (GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused)) {
				AddSyncFlag();
			} else {
				RemoveSyncFlag();
			}
		}

		private static bool CheckWasRead(GTTblReadMessage x, string msgName, string messagePath, long length, DateTime lastWriteTime) {
			// Matches when name and path are equal ignoring case (null treated as empty), the
			// lengths are equal, and the stored timestamp text equals lastWriteTime.ToString().
			return !string.Equals(msgName ?? "", x.MessengerName ?? "", StringComparison.OrdinalIgnoreCase) ? false
				: (!string.Equals(messagePath ?? "", x.MessagePath ?? "", StringComparison.OrdinalIgnoreCase) ? false
					: (x.Length == length && string.Equals(lastWriteTime.ToString(), x.LastChanged ?? "", StringComparison.OrdinalIgnoreCase)));
		}

		private static void EncryptDb(string db) {
			// Each pair of backslashes in the normalized path is doubled before the connection
			// string is built.
			var conString = "Data Source=" + GTFileUtil.NormalizePath(db).Replace("\\\\", "\\\\\\\\") + ";Version=3";
			var dbConn = new SQLiteConnection(conString);
			try {
				dbConn.Open();
				// Sets a password on the freshly written file; failures are swallowed and the
				// connection is closed either way.
				dbConn.ChangePassword("<DB_PASSWORD>");
				dbConn.Close();
			} catch {
				dbConn.Close();
			}
		}

		private void IncrementProjectStart(GTProjectStartMessage obj) {
			lock (Lock) {
				// Start times are stored as Unix seconds in UTC, which GetLastStartedProjectId
				// sorts on.
				var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				try {
					// First throws for a project not yet recorded, which leads to a new row with
					// Count 1.
					var res = _entities.TblProjectStarts.First(x => x.Pid == obj.Pid);
					res.Count++;
					res.LastStartTime = now;
					_entities.SaveChanges();
				} catch {
					_entities.TblProjectStarts.Add(new GTTblProjectStarts {
						Pid = obj.Pid,
						Count = 1,
						LastStartTime = now
					});
					_entities.SaveChanges();
				}
			}
		}

		/// <summary>
		/// Writes the empty template to db, sets its password, opens it and fills both caches at
		/// once, so the later lazy loads are skipped.
		/// </summary>
		private void InitEntities(string db) {
			File.WriteAllBytes(db, Resources.empty);
			EncryptDb(db);
			_entities = GTConfigContext.Create(GTFileUtil.NormalizePath(db));
			_creoAnalysis = _entities.TblCreoPrjAnalysis.ToList();
			_protkAnalysis = _entities.TblProtkDatEntries.ToList();
		}

		private void RemoveSyncFlag() {
			lock (Lock) {
				try {
					// Removes every NO_SYNC row, duplicates included.
					_entities.TblConfig.RemoveRange(_entities.TblConfig.Where(x => x.Key == NoSync));
					_entities.SaveChanges();
				} catch (Exception e) {
					Logger.Debug(e);
				}
			}
		}
	}

	/// <summary>
	/// EF migration settings for the config context; AutomaticMigrationDataLossAllowed lets
	/// automatic migrations apply schema changes that drop columns or data.
	/// </summary>
	internal sealed class GTConfigDbConfiguration : global::Shared.Migrations.Configuration<GTConfigContext> {
		public GTConfigDbConfiguration() {
			MigrationsDirectory = "MigrationsConfigDb";
			AutomaticMigrationDataLossAllowed = true;
		}
	}
}
