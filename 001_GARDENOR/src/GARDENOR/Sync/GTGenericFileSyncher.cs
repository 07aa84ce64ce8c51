/*
 * Runs one named file synchronisation in three phases that a caller drives through a shared
 * CountdownEvent. DoCheckRequirements builds the GTSyncWorker from source and destination and
 * decides whether the syncer is disabled. DoPrepareWork lets the subclass choose files to compare
 * through the protected search helpers, and DoWork copies the differences. Each phase stores the
 * caller's event, resets the signal guard and signals once when it ends, whether it returns early,
 * throws or is stopped. DoCheckRequirements must run first, since the later phases and helpers use
 * the worker it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared.AppStatus;
using Shared.Messages;

namespace GARDENOR.Sync
{

	public abstract class GTGenericFileSyncher<Sh,Th> : GTAbstractFileSyncer
		where Sh : IGTSyncFileReadHandler where Th : IGTSyncFileWriteHandler {
		
		#region RuleSets
		
		protected const string Configuration = "configuration";
		protected const string Database = "database";
		protected const string Plot = "plot";
		protected const string Projects = "projects";
		protected const string Standard = "standard";
		protected const string Units = "units";
		protected const string Users = "users";
		#endregion

		/// <summary>
		/// App status removed through the messenger when a sync phase ends or is stopped;
		/// SystemSyncRunning unless the subclass passes another.
		/// </summary>
		private readonly GTAppStates _syncRunningFlag;
		private CountdownEvent _doneEvent;
		/// <summary>
		/// 0 until the current phase has signalled _doneEvent, then 1; each phase resets it to 0 at
		/// its start.
		/// </summary>
		private int _signalled;

		protected GTSyncWorker<Sh, Th> SyncWorker;

		protected GTGenericFileSyncher(string name, GTAppStates syncRunningFlag = GTAppStates.SystemSyncRunning) : base(name) {
			_syncRunningFlag = syncRunningFlag;
		}

		protected readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected virtual void CheckRequirements()
		{
			// Disables the syncer in admin sessions unless a manual sync was requested.
			Disabled = GTGlobals.AppStatus.Contains(GTAppStates.Admin) && !GTGlobals.AppStatus.Contains(GTAppStates.ManualSync);
		}

		protected abstract void CheckFilesToCopy();

		protected virtual void FindDifferences(bool rootFolderIncluded=false, bool checkForNoSubDirs = false)
		{
			// Lists the files first, then asks the worker for the differences.
			SyncWorker.GetFiles(rootFolderIncluded,checkForNoSubDirs);
			SyncWorker.GetDifferences();
		}

		protected void GetFiles(bool rootFolderIncluded = false, bool checkForNoSubDirs = false) {
			SyncWorker.GetFiles(rootFolderIncluded, checkForNoSubDirs);
		}

		protected void SearchExplicitFolder(string serverSoftwarePath, string clientSoftwarePath)
		{
			SyncWorker.SearchExplicitFolder(Name, serverSoftwarePath, clientSoftwarePath);
		}

		protected void SearchExplicitFolderRecursive(string pathInCadDepot, string pathInCadPool) {
			SyncWorker.SearchExplicitFolderRecursive(Name, pathInCadDepot,pathInCadPool);
		}

		protected void SearchFoldersRecursiveWithExcludeList(List<string> excludedDirectories, bool unknownFolder=true) 
		{
			SyncWorker.SearchFoldersRecursiveWithExcludeList(excludedDirectories, unknownFolder);
		}

		protected void SearchGivenFolders(IEnumerable<string> list, List<string> excludeList=null)
		{
			SyncWorker.SearchGivenFolders(list, excludeList);
		}

		public override void DoCheckRequirements(string source, string destination, GTFileSyncer syncher, CountdownEvent doneEvent)
		{
			try
			{
				Syncher = syncher;
				// The worker receives this syncer's Stop method along with the source and
				// destination.
				SyncWorker = new GTSyncWorker<Sh, Th>(Name, Stop, Syncher, source, destination);

				_doneEvent = doneEvent;
				_signalled = 0;
				Logger.Debug("Starting Check requirements Task Syncer for {0}", Name);
				Disabled = SyncWorker.CheckForLockFile();
				CheckRequirements();
			}
			finally
			{
				Logger.Debug("Finished Check requirements Task on Syncer for {0}", Name);
				// Signalling in finally releases the waiting caller even if building the worker or
				// a check throws.
				FinishedTask();
			}
		}

		public override void DoPrepareWork(CountdownEvent doneEvent)
		{
			Logger.Info("Check Syncher {0} is needed.", Name);
			_doneEvent = doneEvent;
			_signalled = 0;
			// The |= keeps a disable decided earlier; a lock file found now can only add to it.
			Disabled |= SyncWorker.CheckForLockFile();
			try {
				// While a restart is pending during the initial sync, only syncers implementing
				// IGTNeededFileSyncher compare files; the rest return and still signal in finally.
				if (GTGlobals.AppStatus.Contains(GTAppStates.NeedsRestart) && GTGlobals.AppStatus.Contains(GTAppStates.InitSync) && !GetType().GetInterfaces().Contains(typeof(IGTNeededFileSyncher))) return;
				if (Disabled)
				{
					Logger.Debug("Disable Compare Task Syncer for {0}", Name);
					return;
				}
				Logger.Debug("Starting Compare Task Syncer for {0}", Name);
				CheckFilesToCopy();
			}
			catch (Exception e)
			{
				// Stop aborts the thread, so an abort is an expected end of the phase and is
				// logged at info level.
				if (e is ThreadAbortException)
					Logger.Info("Synchronization {0} aborted, no folders to handle on server", Name);
				else
					Logger.Error(e);
			}
			finally
			{
				Logger.Debug("Finished Compare Task on Syncer for {0}", Name);
				FinishedTask();
			}
		}
		
		public override void DoWork(CountdownEvent doneEvent)
		{
			try
			{
				_doneEvent = doneEvent;
				_signalled = 0;
				Disabled |= SyncWorker.CheckForLockFile();
				if (Disabled) return;
				SyncWorker.DoWork(_syncRunningFlag, Stop, AlwaysUseCheckSum);
			}
			catch (Exception e)
			{
				Logger.Error(e);
				Messenger.Default.Send(new GTRemoveAppStatus(_syncRunningFlag, null));
			}
			finally
			{
				Logger.Debug("Finished Sync Task on Syncer for {0}", Name);
				// Clears the running flag on every exit path, including the early return when
				// disabled.
				Messenger.Default.Send(new GTRemoveAppStatus(_syncRunningFlag, null));
				FinishedTask();
			}	
		}

		public override void Stop() {
			Messenger.Default.Send(new GTRemoveAppStatus(_syncRunningFlag, null));
			try {
				// Signals before aborting, because the abort ends the phase; the guard in
				// FinishedTask then keeps the finally blocks from signalling a second time.
				FinishedTask();
				Thread.CurrentThread.Interrupt();
				Thread.CurrentThread.Abort();
			} catch {
				//ignore
			}
		}

		private void FinishedTask() {
			try {
				// Exchange returns the old value, so only the first caller in a phase sees 0 and
				// signals; a second Signal would count down the shared event again or throw once
				// it is at zero.
				if (Interlocked.Exchange(ref _signalled, 1) == 1) return;
				_doneEvent.Signal();
			}
			catch (Exception e) {
				// Failures from Signal are only logged at debug level so they never escape a
				// finally block.
				Logger.Debug(e);
			}
		}
	}
}
