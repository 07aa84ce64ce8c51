/*
 * Runs as a Quartz job that mirrors application files from the first configured sync-server folder
 * into a local destination, reporting progress through messenger messages and the status bar.
 * Execute returns early if a sync is already running or paused, registers StopSync for shutdown,
 * ensures a controller job exists and checks the server (with retries) before hooking DoWork onto
 * the shared background worker. DoWork picks syncer types by sync type and filters them, then runs
 * three phases (DoCheckRequirements, DoPrepareWork, DoWork). Each phase starts one thread per
 * syncer and blocks on a CountdownEvent until every syncer signals. Each syncer receives this
 * instance, whose AddFileInfo and DoneFile update counters shared under _lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Quartz;
using GARDENOR.Shared.Sync.Impl.FileTree;
using GARDENOR.Shared.UI;
using GARDENOR.Shared.ViewModel.StatusBar;
using NLog;
using Quartz;
using Shared;
using Shared.AppStatus;
using Shared.Const;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Sync;
using Shared.Util;
using Shared.ViewModel;

namespace GARDENOR.Sync {
    /// <summary>
    /// Quartz will not run two instances of this job with the same job key at the same time; the
    /// app-state check in Execute also guards against overlap.
    /// </summary>
    [DisallowConcurrentExecution]
    public class GTFileSyncer : IJob {
        /// <summary>
        /// Guards the compound reads of the counters, the smoothed values and _startCopy, which
        /// syncer threads reach through AddFileInfo and DoneFile.
        /// </summary>
        private readonly object _lock = new object();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// When true, progress text also goes to the sync progress dialog; the status bar is
        /// updated either way.
        /// </summary>
        public bool IsProgressShown { get; set; }

        private IJobExecutionContext _context;
        private string _destination;
        /// <summary>
        /// The four counters are changed with Interlocked so that syncer threads reporting at the
        /// same time do not lose updates.
        /// </summary>
        private long _filesCopied;
        private long _filesToCopy;
        private long _sizeCopied;
        private long _sizeToCopy;
        /// <summary>
        /// Previous smoothed values; each new sample is blended with them by Smoothen.
        /// </summary>
        private long _smoothenDuration;
        private long _smoothenSpeed;
        private string _source;
        private DateTime _startCopy;
        /// <summary>
        /// Filled by InitSyncher and then used at the same indexes by StartSyncher, DoWorkSyncher
        /// and StopSync.
        /// </summary>
        private GTAbstractFileSyncer[] _syncherThreads;
        private GTSyncType _syncType;

        public GTStatusBarModelView StatusBarViewModel { get; set; }

        public async Task Execute(IJobExecutionContext context)
        {
            try {
                // A sync that is already running or paused makes this trigger a no-op, so runs
                // never overlap.
                if (GTGlobals.AppStatus.Contains(GTAppStates.SyncRunning) ||
                    GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused))
                    return;

                _context = context;
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncRunning));
                // This registration is removed again in the catch below, on the lock-file exit in
                // DoWork and in DoWork's finally.
                Messenger.Default.Register<GTPreShutdownMessage>(this, StopSync);
                // ShowProgress and CheckServers write to this view model, so it must be set before
                // either runs.
                StatusBarViewModel = SimpleIoc.Default.GetInstance<GTAbstractClientStatusBarViewModel>();
                Logger.Info("Starting synchronization");
                Messenger.Default.Send(new GTSyncErrorClearMessage());

                // Creates the controller job only once per scheduler and never in test mode.
                if (GTQuartzScheduler.GetInstance().SyncController == null && !GTGlobals.AppStatus.IsTesting) {
                    var controller = new GTFileSyncControllerJob();
                    GTQuartzScheduler.GetInstance().SyncController = controller;

                    var t = GTQuartzScheduler.GetInstance().StartJobAsync(controller.Job, controller.Trigger, false);

                    await t.ConfigureAwait(false);
                }

                // Can block for about five minutes: ten failed checks each sleep 30 s before the
                // eleventh check gives up.
                if (!CheckServers())
                    return;

                GTProgressBarHandler.GetInstance().GetWorker().DoWork += DoWork;

                // If the worker is already busy, the handler is attached but RunWorkerAsync is not
                // called again.
                if (!GTProgressBarHandler.GetInstance().GetWorker().IsBusy)
                    GTProgressBarHandler.GetInstance().GetWorker().RunWorkerAsync();
            }
            catch (Exception e) {
                Logger.Error(e);
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.SyncRunning));
                Messenger.Default.Unregister<GTPreShutdownMessage>(this, StopSync);
            }

            await Task.Delay(1).ConfigureAwait(true);
        }

        internal void AddFileInfo(GTFileInfo fi) {
            // The lock makes the increments and the message built from the two totals one step, as
            // seen by other reporting threads.
            lock (_lock) {
                // Files matching these names or ending in ~tmp are never counted; e.g. files of
                // 100 and 300 bytes give _filesToCopy 2 and _sizeToCopy 400.
                if (string.Equals(fi.Name, "gt_user_x86e_win64.dll", StringComparison.OrdinalIgnoreCase))
                    return;

                if (string.Equals(fi.Name, "SQLite.Interop.dll", StringComparison.OrdinalIgnoreCase)) return;

                if (fi.Name.EndsWith("~tmp", StringComparison.OrdinalIgnoreCase)) return;

                Interlocked.Increment(ref _filesToCopy);
                Interlocked.Add(ref _sizeToCopy, fi.Length);

                ShowProgress(GTLangUtil.GetTranslation("Dialog_FilesToCopy", _filesToCopy, GTSyncFileUtil.GetSizeWithUnit(_sizeToCopy)));
            }
        }

        internal void DoneFile(GTFileInfo fi) {
            // A null file is ignored and does not advance progress.
            if (fi == null) return;

            Interlocked.Increment(ref _filesCopied);
            Interlocked.Add(ref _sizeCopied, fi.Length);

            lock (_lock) {
                // Percent of files done, rounded away from zero: 3 of 8 gives 37.5, which becomes
                // 38; no files planned gives 0.
                var progress = _filesToCopy == 0 ? 0 : Convert.ToInt32(Math.Round(_filesCopied * 100.0 / _filesToCopy, MidpointRounding.AwayFromZero));

                Messenger.Default.Send(new GTProgressMessage(progress));

                var duration = DateTime.UtcNow - _startCopy;
                // Whole seconds are floored at 1 so that during the first second the speed divides
                // by 1, not 0.
                var seconds = (long)duration.TotalSeconds == 0 ? 1 : (long)duration.TotalSeconds;
                var speedWithUnit = GetSpeedWithUnit(_sizeCopied / seconds);
                // Remaining time is extrapolated linearly: 20000 ms elapsed with 25 of 100 MB
                // copied gives 80000 ms expected, so 60000 ms remain before smoothing.
                var expectedDurationInMilli = (long)duration.TotalMilliseconds * _sizeToCopy / (_sizeCopied == 0 ? 1 : _sizeCopied);
                var remaining = expectedDurationInMilli - (long)duration.TotalMilliseconds;
                _smoothenDuration = Smoothen(remaining, _smoothenDuration);

                ShowProgress(GTLangUtil.GetTranslation("Dialog_FilesCopyProgress", _filesCopied, _filesToCopy,
                    GTSyncFileUtil.GetSizeWithUnit(_sizeCopied), GTSyncFileUtil.GetSizeWithUnit(_sizeToCopy), speedWithUnit,
                    TimeSpan.FromMilliseconds(_smoothenDuration).ToString("hh\\:mm\\:ss")));
            }
        }

        /// <summary>
        /// Each syncer is stopped in its own try, so one failure does not keep the others running;
        /// then DoWork is detached and the worker is asked to cancel.
        /// </summary>
        internal void StopSync(GTPreShutdownMessage preShutdownMessage) {
            try {
                foreach (var gtAbstractFileSyncer in _syncherThreads)
                    try {
                        gtAbstractFileSyncer.Stop();
                    }
                    catch { }

                GTProgressBarHandler.GetInstance().GetWorker().DoWork -= DoWork;
                GTProgressBarHandler.GetInstance().GetWorker().CancelAsync();
            }
            catch { }
        }

        private void CheckAndWaitForSyncLock() {
            var sync_lock = Path.Combine(_source, ".syncLock");
            // Waits only while the lock is younger than 60 minutes, polling every 15 s;
            // CheckServers is re-run on each pass, which resets the server and recomputes _source.
            while (File.Exists(sync_lock) && (DateTime.UtcNow - new FileInfo(sync_lock).CreationTimeUtc).TotalMinutes < 60) {
                Logger.Info("Found .syncLock on server. Waiting for new zip wirtten.");
                ShowProgress(GTLangUtil.GetTranslation("Dialog_FoundSyncLock"));
                Thread.Sleep(15000);
                CheckServers();
            }
        }

        private bool CheckForLockFile() {
            var file = Path.Combine(_source, ".lock");
            // A .lock file counts only while it is younger than five minutes; an older one is
            // ignored.
            return File.Exists(file) && (DateTime.UtcNow - new FileInfo(file).CreationTimeUtc).TotalMinutes < 5;
        }

        private bool CheckServers(int retry = 0) {
            // Source is the first test or sync server path plus the app system folder; destination
            // and sync type come from the job's "destination" and "type" data entries.
            GTGlobals.ResetSyncServer();
            _source = Path.Combine(
                            (GTGlobals.AppStatus.IsTesting
                                  ? GTGlobals.TestSyncServer.First().TxtPath
                                  : GTGlobals.GetSyncServer.First().TxtPath), GTAppUtil.GetAppSystem());
            _destination = Path.Combine(_context.JobDetail.JobDataMap.Get("destination").ToString(), GTAppUtil.GetAppSystem());
            _syncType = (GTSyncType)_context.JobDetail.JobDataMap.Get("type");

            Messenger.Default.Send(new GTSyncServerInfo { Server = _source, Local = _destination });

            if (GTFileUtil.DirectoryExists(_source)) {
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncRunning));
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncEnabled));
                return true;
            }
            // Retries by recursion with a 30 s sleep each time, showing the attempt number 1 to
            // 10.
            if (retry < 10) {
                var count = retry + 1;
                StatusBarViewModel.InfoMessage = GTLangUtil.GetTranslation("Sync_Server_Not_Reachable", count.ToString());
                Thread.Sleep(30000);
                return CheckServers(count);
            }

            Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.SyncRunning));
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncDisabled));
            return false;
        }

        private void DoWork(object sender, DoWorkEventArgs e) {
            // A fresh server lock pauses this run unless only project syncers are running. In that
            // case DoWork detaches itself and unregisters StopSync before returning, bypassing the
            // finally.
            if (CheckForLockFile() && !GTGlobals.AppStatus.Contains(GTAppStates.ProjectSyncerOnly)) {
                Logger.Warn("Sync is pasued, environment is locked on server.");
                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncAlertServerUpdate));
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.SyncRunning));
                Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.Sync));
                GTProgressBarHandler.GetInstance().GetWorker().DoWork -= DoWork;
                Messenger.Default.Unregister<GTPreShutdownMessage>(this, StopSync);

                return;
            }

            ResetSyncErrors();

            try {
                var syncher = new List<Type>();
                // Only these two types select syncers; any other value leaves the list empty, so
                // each CountdownEvent starts at zero and its Wait returns at once.
                switch (_syncType) {
                    case GTSyncType.FileSystem: {
                            syncher = GTClassUtil.GetClassesOfType(typeof(GTGenericFileSyncher<GTFileSystemHandler, GTFileSystemHandler>)).ToList();
                            break;
                        }
                    case GTSyncType.FileListGenerator: {
                            var fileTree = Path.Combine(_source, "gardenor_filetree_structure.zip");
                            // Without the file-tree zip on the server, sync is disabled for this
                            // run; the finally still reports finish.
                            if (!File.Exists(fileTree)) {
                                Messenger.Default.Send(new GTAddAppStatus(GTAppStates.SyncDisabled));
                                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.SyncRunning));
                                return;
                            }

                            // Waits for any fresh .syncLock to clear before the meta files are
                            // read.
                            CheckAndWaitForSyncLock();
                            ReadMetaFiles();
                            syncher = GTClassUtil.GetClassesOfType(typeof(GTGenericFileSyncher<GTFileTreeGeneratorHandler, GTFileSystemHandler>)).ToList();
                            break;
                        }
                }

                // The phases must run in this order: InitSyncher fills _syncherThreads, which
                // StartSyncher and DoWorkSyncher then index.
                FilterSyncer(syncher);
                InitSyncher(syncher);
                StartSyncher(syncher);
                DoWorkSyncher();

                ShowProgress(GTLangUtil.GetTranslation("Dialog_CreateShortcuts"));
                if (!GTGlobals.AppStatus.IsTesting) {
                    // The app name is used when no display name is configured or it is empty.
                    var linkName = (GTGlobals.SystemEnv.DesktopLinkDisplayName ?? "").IsEmpty()
                                       ? GTAppUtil.AppName
                                       : GTGlobals.SystemEnv.DesktopLinkDisplayName;
                    if (GTGlobals.SystemEnv.CreateDesktopLink != GTYesNo.No)
                        GTShortcutUtil.CreateShortcut(linkName, "", _destination, GTGlobals.SystemEnv.DesktopLinkExecutionPath, null,
                            GTGlobals.SystemEnv.DesktopLinkArguments);

                    GTShortcutUtil.SetStartup(GTAppUtil.AppName, GTAppUtil.GetExecutable(_destination), GTGlobals.SystemEnv.Autostart);
                }

                // Detaches DoWork through the UI dispatcher; the finally detaches it again, and
                // removing a handler that is no longer attached changes nothing.
                DispatcherHelper.CheckBeginInvokeOnUI(() => {
#pragma warning disable VSTHRD001 // Avoid legacy thread switching APIs
                    GTProgressBarHandler.GetInstance().GetWorker().DoWork -= DoWork;
#pragma warning restore VSTHRD001 // Avoid legacy thread switching APIs
                });

                if (GTGlobals.AppStatus.Contains(GTAppStates.NeedsRestart))
                {
                    // On an initial sync where the executable has not been copied yet, only the
                    // dialog is closed and no restart is requested.
                    if (!File.Exists(GTAppUtil.GetExecutable(_destination)) && GTGlobals.AppStatus.Contains(GTAppStates.InitSync)) {
                        SendProgressClose();
                        return;
                    }

                    SendProgressClose();
                    // Asks for a restart through GARDENOR_Update.exe next to the synced
                    // executable, passing 5 and the database file name.
                    Messenger.Default.Send(new GTRestartMessage(5, $"{Path.Combine(Path.GetDirectoryName(GTAppUtil.GetExecutable(_destination)) ?? throw new InvalidOperationException(), @"GARDENOR_Update.exe")}",
                                                                Path.GetFileName(GTDataBase.GetInstance().DatabasePath)));
                }
                else {
                    SendProgressClose();
                }

                Messenger.Default.Send(new GTSuccessSyncMessage(string.Format("{0:G}", DateTime.Now)));
            }
            catch (Exception ex) {
                Logger.Error(ex);
            }
            finally {
                // Test mode lasts for one run only; ProjectSyncerOnly is also cleared so the next
                // run syncs everything.
                GTGlobals.AppStatus.IsTesting = false;
                SendFinishStatus();
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.ProjectSyncerOnly));
                GTProgressBarHandler.GetInstance().GetWorker().DoWork -= DoWork;
                Messenger.Default.Unregister<GTPreShutdownMessage>(this, StopSync);
            }
        }

        private void DoWorkSyncher() {
            lock (_lock) {
                // Sets the start time used for speed, remaining time and the final duration.
                _startCopy = DateTime.UtcNow;
            }

            ShowProgress(GTLangUtil.GetTranslation("Dialog_CopyData"));

            CountdownEvent countDownEvents = new CountdownEvent(_syncherThreads.Length);
            Logger.Info("Starting {0} Sync threads", _syncherThreads.Length);
            foreach (var thread in _syncherThreads) {
                Logger.Debug("Start Sync Thread {0}", thread.Name);
                new Thread(() => thread.DoWork(countDownEvents)).Start();
            }

            // Returns only after the count of Signal calls reaches the syncer count, so each
            // syncer's DoWork must signal once.
            countDownEvents.Wait();
        }

        private static void FilterSyncer(ICollection<Type> syncher) {
            // Outside project-only mode every syncer is kept.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.ProjectSyncerOnly)) return;

            // Iterates a copy so that removing types from the passed collection does not change
            // the sequence being enumerated.
            var syncherList = new List<Type>(syncher);
            foreach (var t in  syncherList.Where(t => !t.GetInterfaces().Contains(typeof(IGTProjectSyncher))))
            {
                syncher.Remove(t);

            }
        }

        private string GetSpeedWithUnit(long speed) {
            // The blend is computed outside the lock, and only the store of the new value is
            // locked.
            var smoothenSpeed = Smoothen(speed, _smoothenSpeed);
            lock (_lock) {
                _smoothenSpeed = smoothenSpeed;
            }

            return $"{GTSyncFileUtil.GetSizeWithUnit(smoothenSpeed)}/s";
        }

        private void InitSyncher(IReadOnlyList<Type> syncher) {
            CountdownEvent countDownEvents = new CountdownEvent(syncher.Count);

            _syncherThreads = new GTAbstractFileSyncer[syncher.Count];
            for (var x = 0; x < syncher.Count; x++) {
                // Each syncer type needs a public parameterless constructor for Activator.
                var appBasedSyncer = (GTAbstractFileSyncer)Activator.CreateInstance(syncher[x]);
                _syncherThreads[x] = appBasedSyncer;

                // Each syncer gets this instance, so its threads can report files through
                // AddFileInfo and DoneFile.
                new Thread(() => appBasedSyncer.DoCheckRequirements(_source, _destination, this, countDownEvents)).Start();
            }

            countDownEvents.Wait();
        }

        private void ReadMetaFiles() {
            GTFileTreeHelper.ReadMetaFile(_source, _destination);
            // Also reads the meta file of the "datalib" folder that sits beside both the source
            // and the destination.
            GTFileTreeHelper.ReadDataLibMetaFile(Path.Combine(Directory.GetParent(_source).FullName, "datalib"), Path.Combine(Directory.GetParent(_destination).FullName, "datalib"));
        }

        private static void ResetSyncErrors() {
            // The server-update alert is left in place during project-only runs.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.ProjectSyncerOnly))
                Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.SyncAlertServerUpdate));
        }

        private void SendFinishStatus() {
            Logger.Info("Finished synchronization");
            Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.ManualSync));
            Messenger.Default.Send(new GTRemoveAppStatus(GTAppStates.SyncRunning));

            var duration = DateTime.UtcNow - _startCopy;
            // The duration is floored at one second, like the speed calculation.
            var seconds = (long)duration.TotalSeconds == 0 ? 1 : (long)duration.TotalSeconds;
            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                try {
#pragma warning disable VSTHRD001 // Avoid legacy thread switching APIs
                    Messenger.Default.Send(new GTSyncFinishedMessage(seconds));
#pragma warning restore VSTHRD001 // Avoid legacy thread switching APIs
                }
                catch (Exception e) {
                    Logger.Debug(e);
                }
            });
            GTProgressBarHandler.GetInstance().DoCancel();
        }

        private void SendProgressClose() {
            if (IsProgressShown)
                Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.Sync));
        }

        private void ShowProgress(string msg) {
            if (IsProgressShown)
                Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.Sync, msg));

            // Newlines are replaced with spaces so the message fits the single-line status bar.
            StatusBarViewModel.InfoMessage = msg.Replace("\n\r", " ").Replace("\n", " ");
        }

        /// <summary>
        /// Weights the new sample at 95 %: last 1000 and now 2000 give 50 + 1900 = 1950.
        /// </summary>
        private static long Smoothen(long now, long last) => (long)(0.05 * last + 0.95 * now);

        private void StartSyncher(IReadOnlyCollection<Type> syncher) {
            CountdownEvent countDownEvents = new CountdownEvent(syncher.Count);

            ShowProgress(GTLangUtil.GetTranslation("Dialog_CompareFolder"));

            Logger.Info("Staring {0} Sync threads", syncher.Count);
            // Indexes _syncherThreads by the same list's count, which is why InitSyncher must have
            // run on this list first.
            for (var x = 0; x < syncher.Count; x++) {
                var syncherThread = _syncherThreads[x];
                Logger.Debug("Start Sync Thread {0}", syncherThread.Name);
                new Thread(() => syncherThread.DoPrepareWork(countDownEvents)).Start();
            }

            countDownEvents.Wait();
        }
    }

}
