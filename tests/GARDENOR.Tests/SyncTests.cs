using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Sync.Impl.FileTree;
using GARDENOR.Sync;
using GARDENOR.ViewModel;
using Newtonsoft.Json;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Sync;
using Shared.Sync.Result;
using Shared.Util;
using Xunit;

namespace GARDENOR.Tests
{
    /// <summary>
    /// The sync jobs on a server share and a local copy that each test makes in a temp folder, with
    /// the sync server and the global settings saved in a sut.db made from the shipped schema.
    /// RunSync runs the sync job (GTFileSyncer) as Quartz does, on the job that the program's
    /// StartSynchronization makes from those settings.
    /// </summary>
    [Collection("sut.db")]
    public class SyncTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gardenor-sync-" + Guid.NewGuid().ToString("N"));
        private readonly IGTDataBase _db = GTDataBase.GetInstance();
        private readonly string _server;
        private readonly string _serverEnv;
        private readonly string _localEnv;
        private readonly List<GTAppStates> _states = GTGlobals.AppStatus.GetAppStati().ToList();

        public SyncTests()
        {
            // Opening sut.db the way DataBaseTests makes it also sets up its environment root.
            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_root, "db")));
            _server = Path.Combine(_root, "server");
            _serverEnv = Path.Combine(_server, GTAppUtil.GetAppSystem());
            _localEnv = Path.Combine(_root, "local", GTAppUtil.GetAppSystem());
            _db.SaveSyncServer(new GTSyncServerDto { IntId = 1, IsMain = true, Active = GTYesNo.Yes, SyncType = GTSyncType.FileSystem, TxtPath = _server });
            var settings = _db.GetSystemEnv(1);
            settings.SyncDestination = Path.GetDirectoryName(_localEnv);
            settings.SendResult = GTYesNo.Yes;
            settings.CreateDesktopLink = GTYesNo.No;
            _db.SaveSystemEnv(settings);
            GTGlobals.ResetSyncServer();
            GTGlobals.ResetSystemEnvs();
            if (!SimpleIoc.Default.IsRegistered<GTProjectRegistry>())
                new GTViewModelLocator();
            // The run mode in which the program syncs.
            GTGlobals.AppStatus.GetAppStati().Add(GTAppStates.SyncMode);

            // The environment on the server, and its local copy as an earlier sync left it.
            Write(_serverEnv, "software/GARDENOR.exe", "GARDENOR 1");
            Write(_serverEnv, "configuration/database/sut.db", "sut.db");
            Write(_serverEnv, "serveronly/_ErrorLog/pc.log", "server only");
            SameAsServer("software/GARDENOR.exe");
            Directory.CreateDirectory(Path.Combine(_localEnv, "configuration", "database"));
        }

        public void Dispose()
        {
            foreach (var state in GTGlobals.AppStatus.GetAppStati().Except(_states).ToList())
                GTGlobals.AppStatus.GetAppStati().Remove(state);
            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_root, "empty")));
            GTGlobals.ResetSyncServer();
            GTGlobals.ResetSystemEnvs();
            Directory.Delete(_root, true);
        }

        /// <summary>
        /// A .lock on the server less than 5 minutes old pauses the sync, which then sends no
        /// report; a sync of the project syncers alone (the sync before a project start) brings
        /// only their folders; then new, changed and deleted server files reach the local copy, the
        /// server-only folder does not, and the run's report lands on the main server.
        /// </summary>
        [Fact]
        public void Sync_LockPauses_ProjectSyncBringsProjects_ThenNewChangedAndDeletedFilesArrive()
        {
            Write(_serverEnv, "configuration/standard/config.pro", "new");
            Write(_serverEnv, "configuration/projects/project.txt", "project 2");
            Write(_localEnv, "configuration/projects/project.txt", "project 1", DateTime.UtcNow.AddHours(-1));
            Write(_serverEnv, "configuration/units/unit1/config.pro", "unit");
            SameAsServer("configuration/units/unit1/config.pro");
            Write(_localEnv, "configuration/units/deleted on server.txt", "old");
            Write(_serverEnv, ".lock", "");
            var report = Path.Combine(_serverEnv, "serveronly", "_SyncResults", Environment.MachineName + ".log");

            RunSync();
            Assert.True(GTGlobals.AppStatus.Contains(GTAppStates.SyncAlertServerUpdate));
            Assert.False(File.Exists(report));
            Assert.Equal("project 1", Read(_localEnv, "configuration/projects/project.txt"));

            File.Delete(Path.Combine(_serverEnv, ".lock"));
            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.ProjectSyncerOnly));
            RunSync();
            Assert.Equal("project 2", Read(_localEnv, "configuration/projects/project.txt"));
            Assert.False(File.Exists(Path.Combine(_localEnv, "configuration", "database", "sut.db")));

            RunSync();

            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.SyncAlertServerUpdate));
            Assert.Equal("new", Read(_localEnv, "configuration/standard/config.pro"));
            Assert.Equal("project 2", Read(_localEnv, "configuration/projects/project.txt"));
            Assert.Equal("sut.db", Read(_localEnv, "configuration/database/sut.db"));
            Assert.False(File.Exists(Path.Combine(_localEnv, "configuration", "units", "deleted on server.txt")));
            Assert.Equal("unit", Read(_localEnv, "configuration/units/unit1/config.pro"));
            Assert.False(Directory.Exists(Path.Combine(_localEnv, "serveronly")));
            Assert.True(File.Exists(report));
        }

        /// <summary>
        /// The filetree index (gardenor_filetree_structure.zip) gives the same local copy as the
        /// folder compare. Under Mono this holds for the folders that the syncers join with
        /// Path.Combine: those named as Windows paths ("configuration\\standard") meet the disk
        /// through MONO_IOMAP but no entry of the index, so they are left out here; without the
        /// server's sut.db the application syncer turns itself off after its 6 s wait.
        /// </summary>
        [Fact]
        public void Sync_FileTreeIndex_GivesTheSameCopyAsTheFolderCompare()
        {
            File.Delete(Path.Combine(_serverEnv, "configuration", "database", "sut.db"));
            Write(_serverEnv, "apps/toolkit.dll", "toolkit");
            Write(_serverEnv, "configuration/settings.txt", "settings 2");
            Write(_localEnv, "configuration/settings.txt", "settings 1", DateTime.UtcNow.AddHours(-1));
            var user = Path.Combine("userdata", Environment.UserName);
            Write(_serverEnv, Path.Combine(user, "kept.txt"), "kept");
            SameAsServer(Path.Combine(user, "kept.txt"));
            Write(_localEnv, Path.Combine(user, "deleted on server.txt"), "old");
            WriteFileTreeIndex();
            var treeEnv = Path.Combine(_root, "tree", Path.GetFileName(_localEnv));
            CopyFolder(_localEnv, treeEnv);
            Directory.CreateDirectory(Path.Combine(treeEnv, "configuration", "database"));

            RunSync();
            var settings = _db.GetSystemEnv(1);
            settings.SyncDestination = Path.GetDirectoryName(treeEnv);
            _db.SaveSystemEnv(settings);
            _db.SaveSyncServer(new GTSyncServerDto { IntId = 1, IsMain = true, Active = GTYesNo.Yes, SyncType = GTSyncType.FileListGenerator, TxtPath = _server });
            RunSync();

            Assert.Equal(new[]
            {
                "/apps/toolkit.dll=toolkit", "/configuration/settings.txt=settings 2", "/software/GARDENOR.exe=GARDENOR 1",
                "/userdata/" + Environment.UserName + "/kept.txt=kept"
            }, Tree(_localEnv));
            Assert.Equal(Tree(_localEnv), Tree(treeEnv));
        }

        /// <summary>
        /// The server scan of the given folders, on the disk and on the filetree index, leaves out
        /// an excluded folder and every folder below it. The application syncer names its exclude
        /// as a Windows path, which no folder under Mono matches, so the scan runs here with the
        /// exclude in this platform's form.
        /// </summary>
        [Fact]
        public void ServerScan_LeavesOutTheExcludedFolderAndItsSubfolders()
        {
            Write(_serverEnv, "software/x64/native/lib.dll", "x64");
            Write(_serverEnv, "software/bin/a.dll", "a");
            WriteFileTreeIndex();
            GTFileTreeHelper.ReadMetaFile(_serverEnv, _localEnv);

            foreach (var handler in new IGTSyncFileReadHandler[] { new GTFileSystemHandler(), new GTFileTreeGeneratorHandler() })
            {
                var found = new ConcurrentQueue<string>();
                var scan = handler.CreateServerThread("Application Syncher", new List<string> { Path.Combine(_serverEnv, "software") },
                    _serverEnv, found, new[] { Path.Combine("software", "x64") }, () => { });
                scan.Start();
                scan.Join();

                Assert.Equal(new[] { "software", Path.Combine("software", "bin") }, found.Distinct().Select(x => x.Substring(_serverEnv.Length + 1)).OrderBy(x => x));
            }
        }

        /// <summary>
        /// While a process named xtop (Creo) runs, the process watcher job reports it and the
        /// toolkit syncer leaves the server's apps folder alone; once it ends, apps are synced.
        /// </summary>
        [Fact]
        public void Sync_WhileCreoRuns_ToolkitAppsAreNotSynced()
        {
            Write(_serverEnv, "apps/toolkit.dll", "toolkit");
            File.Copy("/bin/sleep", Path.Combine(_root, "xtop")); // Mono keeps the mode
            var watcher = (IJob)Activator.CreateInstance(typeof(GTFileSyncer).Assembly.GetType("GARDENOR.Shared.ProcessWatcher.GTProcessWatcherJob"));
            using (var creo = Process.Start(Path.Combine(_root, "xtop"), "60"))
            {
                try
                {
                    watcher.Execute(null);
                    Assert.True(GTGlobals.AppStatus.Contains(GTAppStates.XtopFound));
                    RunSync();
                    Assert.False(File.Exists(Path.Combine(_localEnv, "apps", "toolkit.dll")));
                }
                finally
                {
                    creo.Kill();
                    creo.WaitForExit();
                }
            }

            watcher.Execute(null);
            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.XtopFound));
            RunSync();
            Assert.Equal("toolkit", Read(_localEnv, "apps/toolkit.dll"));
        }

        /// <summary>
        /// At the end of a sync the results the syncers sent are written to the main server's
        /// serveronly/_SyncResults/&lt;computer&gt;.log.
        /// </summary>
        [Fact]
        public void SyncFinished_ReportLandsInServerSyncResults()
        {
            var results = new GTSyncResultHolder();
            Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncSuccess("Standard Syncher", "configuration/standard/config.pro", 3)));
            Messenger.Default.Send(new GTAddSyncResultMessage(new GTSyncWarning("Project Syncher", "configuration/projects/project.txt", new IOException("in use"))));

            Messenger.Default.Send(new GTSyncFinishedMessage(1));

            var report = File.ReadAllText(Path.Combine(_serverEnv, "serveronly", "_SyncResults", Environment.MachineName + ".log"));
            Assert.Contains("Transferred: 1\nWarnings: 1\nError: 0", report);
            GC.KeepAlive(results);
        }

        /// <summary>
        /// Of the main server and a satellite that both hold the environment, the one that
        /// answers the ping ranks first and is saved as the last sync server in gardenorConf.db. Both
        /// are UNC paths that Mono leads to folders of this machine: the satellite's host is the
        /// loopback address, the main server's a name that never resolves. Mono's ping needs root or
        /// the ping program.
        /// </summary>
        [Fact]
        public void SyncServers_RankingPrefersTheAnsweringServer_AndRemembersIt()
        {
            var main = @"\\main.invalid\.." + _server.Replace('/', '\\');
            var satellite = @"\\127.0.0.1\.." + Path.Combine(_root, "satellite").Replace('/', '\\');
            Directory.CreateDirectory(Path.Combine(_root, "satellite", Path.GetFileName(_serverEnv)));
            _db.SaveSyncServer(new GTSyncServerDto { IntId = 1, IsMain = true, Active = GTYesNo.Yes, TxtPath = main });
            _db.SaveSyncServer(new GTSyncServerDto { IsMain = false, TxtPath = satellite, TxtServername = "satellite" });

            var servers = GTSyncServerUtil.GetCurrentSyncServerList();

            Assert.Equal(new[] { satellite, main }, servers.Select(x => x.TxtPath));
            Assert.Equal(satellite, GTGlobals.GardenorConfig.GetLastSyncServer().ServerPath);
        }

        /// <summary>
        /// Runs GTFileSyncer on the job that GTGlobals.StartSynchronization makes from the saved
        /// sync server and settings, with the context Quartz gives it, until its worker is done.
        /// Mono's WPF Dispatcher cannot take work from another thread, so the worker's thread is
        /// made the UI thread that DispatcherHelper marshals to.
        /// </summary>
        private static void RunSync()
        {
            GTGlobals.ResetSyncServer();
            GTGlobals.ResetSystemEnvs();
            var job = new GTFileSyncerJob(GTGlobals.GetSyncServer, GTGlobals.SystemEnv);
            var syncer = new GTFileSyncer();
            var progress = typeof(GTFileSyncer).Assembly.GetType("GARDENOR.Shared.UI.GTProgressBarHandler");
            var worker = (BackgroundWorker)progress.GetMethod("GetWorker", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(progress.GetMethod("GetInstance").Invoke(null, null), null);
            DoWorkEventHandler uiThread = (sender, e) =>
            {
                DispatcherHelper.Reset();
                DispatcherHelper.Initialize();
            };
            worker.DoWork += uiThread;
            try
            {
                var context = new JobExecutionContextImpl(null, new TriggerFiredBundle(job.Job, (IOperableTrigger)job.Trigger, null, false, DateTimeOffset.Now, null, null, null), syncer);
                Task.Run(() => syncer.Execute(context)).Wait();
                Assert.True(SpinWait.SpinUntil(() => !worker.IsBusy, 120000));
            }
            finally
            {
                worker.DoWork -= uiThread;
                DispatcherHelper.Reset();
            }
        }

        /// <summary>
        /// gardenor_filetree_structure.zip as the server writes it: one JSON entry, the environment
        /// folder with its folders and files, a file's DirectoryName relative to the share.
        /// </summary>
        private void WriteFileTreeIndex()
        {
            GTMetaData Folder(string dir) => new GTMetaData
            {
                Name = Path.GetFileName(dir),
                Type = GTSyncItemType.Folder,
                Data = Directory.GetDirectories(dir).Select(Folder).Concat(Directory.GetFiles(dir).Select(file => new GTMetaData
                {
                    Name = Path.GetFileName(file),
                    Type = GTSyncItemType.File,
                    DirectoryName = dir.Substring(_server.Length + 1),
                    Size = new FileInfo(file).Length,
                    LastWriteTime = File.GetLastWriteTime(file),
                    LastWriteTimeUtc = File.GetLastWriteTimeUtc(file)
                })).ToList()
            };

            var json = JsonConvert.SerializeObject(Folder(_serverEnv));
            using (var zip = ZipFile.Open(Path.Combine(_serverEnv, "gardenor_filetree_structure.zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("filetree.json").Open()))
                writer.Write(json);
        }

        private static void Write(string dir, string file, string text, DateTime? lastWriteUtc = null)
        {
            var path = Path.Combine(dir, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            if (lastWriteUtc != null)
                File.SetLastWriteTimeUtc(path, lastWriteUtc.Value);
        }

        private static string Read(string dir, string file) => File.ReadAllText(Path.Combine(dir, file));

        private void SameAsServer(string file) =>
            Write(_localEnv, file, Read(_serverEnv, file), File.GetLastWriteTimeUtc(Path.Combine(_serverEnv, file)));

        private static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
                File.SetLastWriteTimeUtc(target, File.GetLastWriteTimeUtc(file));
            }
        }

        /// <summary>Every file below dir with its text, the filetree index left out.</summary>
        private static string[] Tree(string dir) => Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
            .Where(file => Path.GetFileName(file) != "gardenor_filetree_structure.zip")
            .Select(file => file.Substring(dir.Length) + "=" + File.ReadAllText(file)).OrderBy(x => x).ToArray();
    }
}
