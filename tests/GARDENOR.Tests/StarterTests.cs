using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.AnalyzeMain.Utils;
using GARDENOR.Comm;
using GARDENOR.Core;
using GARDENOR.Core.DApp;
using GARDENOR.Core.DApp.CoCreate;
using GARDENOR.Core.DApp.Creo.Builder;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.ViewModel;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Import;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Msg;
using GARDENOR.Shared.Quartz;
using GARDENOR.Shared.Util;
using GARDENOR.Sync;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using Quartz;
using Shared;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.DB.Enums;
using Api.Enums.SUT;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using Xunit;

namespace GARDENOR.Tests
{
    /// <summary>
    /// The Starter's jobs on the environment DataBaseTests lays out, a sut.db made from the shipped
    /// schema, and a Creo 7.0.2.0 installation of the stand-in stubs/xtop, registered in Mono's
    /// registry (a folder of this test run, MONO_REGISTRY_PATH). No GARDENOR licence server is
    /// configured, so the licence checks put GARDENOR into education mode, and the projects' start
    /// key names an education licence.
    ///
    /// The Starter runs as the headless worker, which builds its projects on the calling
    /// thread; without it, building and starting go through the progress dialog of the main view
    /// model, which needs WPF. Of the program's own start (App.Init) the tests take the headless
    /// steps: the project builder that AfterGuiLoaded makes, the Init status, the load message.
    /// Mono's WPF Dispatcher cannot take work from another thread, so the test thread is the UI
    /// thread that DispatcherHelper marshals to, and the program's parallel loops run one at a
    /// time on the thread that starts them. Windows' access checks on files and folders answer
    /// "no access" under Mono, so the start uses the user's home as working folder and copies no
    /// start keys, and no file whose access the start checks exists beforehand.
    /// </summary>
    [Collection("sut.db")]
    public class StarterTests : IDisposable
    {
        private static readonly string Registry = Path.Combine(Path.GetTempPath(), "gardenor-registry-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// One installation for the test run: the program keeps every installation it has found
        /// for the life of the process.
        /// </summary>
        private static readonly string Creo = Path.Combine(Registry, "PTC", "Creo 7.0.2.0");
        private readonly string _root = Path.Combine(Path.GetTempPath(), "gardenor-starter-" + Guid.NewGuid().ToString("N"));
        /// <summary>The options of every Parallel loop that the program runs without options of its own.</summary>
        private static readonly ParallelOptions LoopOptions =
            (ParallelOptions)typeof(Parallel).GetField("s_defaultParallelOptions", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private readonly IGTDataBase _db = GTDataBase.GetInstance();
        private readonly List<GTAppStates> _added = new List<GTAppStates>();
        private readonly List<string> _args = new List<string>();
        private GTProjectBuilder _builder;

        static StarterTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(DataBaseTests).TypeHandle);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
            InstallCreo(Creo);
        }

        public StarterTests()
        {
            GTGlobals.Init("", "");
            GTGlobals.GardenorConfigInit();
            foreach (var mode in new[] { GTAppStates.Education, GTAppStates.FullVersion, GTAppStates.FailSafe, GTAppStates.Borrow })
                GTGlobals.AppStatus.GetAppStati().Remove(mode);
            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_root, "db")));
            GTGlobals.ResetSyncServer();
            GTGlobals.ResetGardenorStati();
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            LoopOptions.MaxDegreeOfParallelism = 1;
            if (!SimpleIoc.Default.IsRegistered<GTPtcLicServerViewModel>())
                new GTViewModelLocator();
            Status(GTAppStates.Worker);
            Status(GTAppStates.NoGui);
        }

        public void Dispose()
        {
            if (_builder != null)
                Messenger.Default.Unregister(_builder);
            foreach (var state in _added)
                GTGlobals.AppStatus.GetAppStati().Remove(state);
            foreach (var key in _args)
                GTGlobals.CmdArgs.Remove(key);
            GTGlobals.CurrentUnits.ClearUnits();
            GTConfigDb.Instance.SaveLastUsedUnit(GTGlobals.CurrentUnits);
            foreach (var dir in new[] { Path.GetDirectoryName(GTAppUtil.GetUnitsFolder()), GTAppUtil.GetRootInformationDir() }.Where(Directory.Exists))
                Directory.Delete(dir, true);
            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_root, "empty")));
            // As the licence server holder does when another database is selected.
            SimpleIoc.Default.GetInstance<GTPtcLicServerViewModel>().Clear();
            GTGlobals.ResetSystemEnvs();
            DispatcherHelper.Reset();
            LoopOptions.MaxDegreeOfParallelism = -1;
        }

        /// <summary>
        /// A project whose Creo is given by path is listed on that installation, its release
        /// read from xtop.exe's version, under its grouping in the groupings the Starter's page
        /// shows; a locked project and one whose project group leaves the user out are not listed.
        /// (The other tests use the Creo that the registry names.)
        /// </summary>
        [Fact]
        public void LoadProjects_ListsPermittedProjectsOnTheInstalledCreo()
        {
            var byPath = NewProject("By path");
            byPath.TxtProePathId = "0";
            byPath.TxtProeDir = Path.Combine(Creo, "Parametric", "bin");
            _db.SaveProject(byPath);
            var locked = NewProject("Locked");
            locked.BlnLocked = true;
            _db.SaveProject(locked);
            var restricted = NewProject("Restricted");
            restricted.BlnUseGroups = true;
            _db.SaveProject(restricted);
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "someone.else" } });
            var projectGroup = _db.CreateProjectGroup();
            var members = _db.CreateAccessGroup();
            _db.AddProjectToProjectGroup(restricted.IntProjectId, GTProjectType.Creo, _db.GetProjectGroupsAsList().Single(x => x.Id == projectGroup.IntProjectGroupId));
            _db.SaveAccessGroupForGroup(projectGroup.IntProjectGroupId, members, GTAccessGroupType.ProjectRights);
            _db.AddNamedUserToGroup(_db.GetUserByName("someone.else").IntUserId, members.IntId);

            var projects = LoadProjects();

            Assert.Equal(new[] { "By path" }, projects.Select(x => x.PrjName));
            Assert.All(projects, x => Assert.Equal("Creo Parametric 7.0.2.0", ((Core.DApp.Creo.GTCreoProject)x).Release));
            var groupings = SimpleIoc.Default.GetInstance<GTGroupingViewModel>();
            var shown = groupings.ProjectGrouping.Where(x => x.ShowInApp).ToList();
            Assert.Equal(new[] { "Creo Parametric" }, shown.Select(x => x.Name));
            Assert.True(groupings.CheckProjectBelongsToGroup(shown[0].IntId, projects[0].Id, projects[0].ProjectType));
            Assert.True(GTGlobals.AppStatus.Contains(GTAppStates.Education));
        }

        /// <summary>
        /// Through the headless worker, the project handed over as a second start hands it
        /// to the running instance: the old config.pro in the start folder is replaced by one
        /// that holds the standard, unit, project and user options in that order, the excluded
        /// option commented out and the tagged file only for the chosen unit's tag; gardenor.psf is
        /// written beside parametric.exe, and the exported batch sets the environment (the start
        /// key's licence server) and names the start line with gardenor.psf. In Creo's Windchill
        /// server file the configured server, already listed, is made active though automatic
        /// registration is off.
        /// </summary>
        [Fact]
        public void StartProject_Worker_WritesConfigProPsfAndStartBatch()
        {
            var start = Path.Combine(_root, "start");
            var batch = Path.Combine(_root, "sutcfg.bat");
            Arg("gardenor:expcfg", batch);
            _db.MakeAdvancedExtensions();
            GTGlobals.ResetGardenorStati();
            var settings = _db.GetSystemEnv(1);
            settings.ProeUserDir = start;
            settings.CopyConfigPro = GTYesNo.Yes;
            settings.TbxSearchMode = GTTbxSearchMode.Yes;
            settings.PtcWfRoot = Path.Combine(_root, "wf");
            settings.SutWcSrvName = "Main";
            settings.SutWcSetOnline = GTYesNo.Yes;
            settings.SutAutoReg = GTYesNo.No;
            _db.SaveSystemEnv(settings);
            var servers = Path.Combine(settings.PtcWfRoot, ".ssappd", "ServerMgr", ".srv_mgr_db3.fldx");
            Write(_root, servers, "<srv_mgr_db><active_server>Other</active_server><servers><item><name>Other</name></item><item><name>Main</name></item></servers></srv_mgr_db>");
            var plant = RootUnit("Plant", "plant");
            // As the unit menu item takes the unit the user picks.
            GTConfigDb.Instance.SaveLastUsedUnit(new[] { new GTUnitsViewModel().Single(x => x.Unit.IntId == plant.IntId) });
            DemoProject();

            var configuration = Path.GetDirectoryName(GTAppUtil.GetUnitsFolder());
            Write(configuration, "standard/config.pro", "display shade\nsearch_path standard");
            Write(configuration, "standard/config.plant.pro", "plant_option yes");
            Write(configuration, "standard/config.other.pro", "other_option yes");
            Write(configuration, "standard/exclude.txt", "search_path");
            Write(configuration, "units/plant/config.pro", "display wireframe");
            Write(configuration, "projects/demo/config.pro", "display hidden");
            Write(configuration, "users/" + Environment.UserName + "/config.pro", "display no_hidden");

            LoadProjects();
            StartAndWait("Demo");

            var configPro = File.ReadAllLines(Path.Combine(start, "config.pro")).Where(x => !x.StartsWith("!---")).Where(x => x.Trim().Length > 0);
            Assert.Equal(new[] { "plant_option yes", "display shade", "! search_path standard", "display wireframe", "display hidden", "display no_hidden" }, configPro);
            var psf = File.ReadAllLines(Path.Combine(Creo, "Parametric", "bin", "gardenor.psf"));
            Assert.Contains("PRODUCT=Creo Parametric", psf);
            var lines = File.ReadAllLines(batch);
            Assert.Contains("set PTC_D_LICENSE_FILE=7788@localhost", lines);
            Assert.Contains(lines, x => x.StartsWith("echo \"call \"" + Path.Combine(Creo, "Parametric", "bin", "parametric.exe") + "\"  \"" + Path.Combine(Creo, "Parametric", "bin", "gardenor.psf") + "\" pro_wait"));
            Assert.Contains("<active_server>Main</active_server>", File.ReadAllText(servers));
        }

        /// <summary>
        /// The licence analysis of a listed project (the analyse button's work,
        /// GTLicenseContextViewModel.Analyze) asks the licence server its PSF names through
        /// plpf_status (the stand-in, where the Creo installation keeps it), finds no free licence,
        /// lists it among the base licences, and marks the project with the licence error ("8", an
        /// error where invalid projects are shown), which its error tab shows. The server is made on
        /// the UI thread, as the licence server holder's own thread would hand it there.
        /// </summary>
        [Fact]
        public void LicenceAnalysis_NoFreeLicenceOnThePsfServer_MarksTheProject()
        {
            var settings = _db.GetSystemEnv(1);
            settings.DisplayInvalidProjects = GTDisplayProjects.Yes;
            _db.SaveSystemEnv(settings);
            DemoProject();
            var project = (Core.DApp.Creo.GTCreoProject)LoadProjects().Single();
            var plpfStatus = project.App.AppDefinition.Strategy.GetPfPlStatus();
            Directory.CreateDirectory(Path.GetDirectoryName(plpfStatus));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plpf_status.exe"), plpfStatus, true);
            Directory.CreateDirectory(Path.GetDirectoryName(project.App.GetLicResFile()));
            File.WriteAllLines(project.App.GetLicResFile(), new[] { "FEATURE CREOPMA_Student6", "  NAME =      Creo Parametric" });
            new GTPtcLicServer(project.App.LicServers);
            var licences = project.Model.LicenseViewModel;
            var counted = new List<string>();
            Assert.False(project.HasErrors);

            licences.Analyze(project, project.Model, (server, watch) => counted.Add(server.Name));

            Assert.Equal(new[] { "7788@localhost" }, counted);
            Assert.Equal(new[] { ("Creo Parametric", 0) }, licences.BaseLic.Select(x => (x.TranslatedFeatureName, x.Free)));
            Assert.True(project.HasErrors);
            Assert.Equal("No free PTC Creo license available", project.Model.ErrorMsg);
        }

        /// <summary>
        /// The user's Creo UI customization file, found in the start folder, is backed up
        /// beside it (file.ui.old) over the old backup and deleted, as the user agrees, and
        /// restored from the backup, which the user keeps; the page's buttons are set again after
        /// each answer.
        /// </summary>
        [Fact]
        public void UiCustomization_BackupReplacesTheOldOne_RestoreBringsItBack()
        {
            var start = Path.Combine(_root, "start");
            var settings = _db.GetSystemEnv(1);
            settings.ProeUserDir = start;
            settings.UiFileLocation = RenneLioFileLocation.Start;
            _db.SaveSystemEnv(settings);
            Write(start, "creo_parametric_customization.ui", "<ui/>");
            Write(start, "creo_parametric_customization.ui.old", "<ui>old</ui>");
            DemoProject();
            var ui = ((Core.DApp.Creo.GTCreoProject)LoadProjects().Single()).Model.UserUi;
            Assert.Equal(Path.Combine(start, "creo_parametric_customization.ui"), ui);
            // The user's answers to the page's questions, in turn; the last keeps the backup.
            var answers = new Queue<MessageDialogResult>(new[] { MessageDialogResult.Affirmative, MessageDialogResult.Affirmative, MessageDialogResult.Negative });
            var user = new object();
            Messenger.Default.Register<GTAskUserMessage>(user, m => m.Callback(answers.Dequeue()));
            var shown = 0;
            try
            {
                GTCreoInfoViewModel.BackupUserUi(ui, () => shown++);
                Assert.False(File.Exists(ui));
                Assert.Equal("<ui/>", File.ReadAllText(ui + ".old"));

                GTCreoInfoViewModel.RestoreUserUi(ui, () => shown++);
            }
            finally
            {
                Messenger.Default.Unregister(user);
            }

            Assert.Equal("<ui/>", File.ReadAllText(ui));
            Assert.True(File.Exists(ui + ".old"));
            Assert.Equal((0, 3), (answers.Count, shown));
        }

        /// <summary>
        /// The analysis puts a project's config options beside another project's, key by key
        /// (equal, different, or on one side only), lists the options set more than once, and puts
        /// the environment the program runs with beside the one the project starts Creo with. A
        /// mapkey that spans two lines is kept as one entry, as written.
        /// </summary>
        [Fact]
        public void Analyze_ComparesOptionsAndEnvironmentOfProjects()
        {
            DemoProject();
            DemoProject("Other", "other");
            var configuration = Path.GetDirectoryName(GTAppUtil.GetUnitsFolder());
            Write(configuration, "standard/config.pro", "display shade");
            Write(configuration, "projects/demo/config.pro", "search_path demo\nallow_anatomic_features yes\ndisplay hidden");
            Write(configuration, "projects/other/config.pro", "search_path other");
            DemoProject("Mapkeys", "mapkeys");
            Write(configuration, "projects/mapkeys/config.pro", "mapkey $F2 @MAPKEY_LABELSave;\\\nmapkey(continued) ~ Command `ProCmdModelSave`;");
            var projects = LoadProjects().Cast<Core.DApp.Creo.GTCreoProject>().ToList();
            var registry = SimpleIoc.Default.GetInstance<GTProjectRegistry>();

            var compare = new GTCompareViewModel(registry, projects.Single(x => x.PrjName == "Demo"))
            {
                SelectedProject = projects.Single(x => x.PrjName == "Other")
            };
            var duplicates = new GTDuplicationViewModel(projects.Single(x => x.PrjName == "Demo").Model.GetConfigData());
            var environment = new GTEnvSettingsAnalyzeViewModel(registry, projects.Single(x => x.PrjName == "Demo"));

            Assert.Equal(new[] { ("allow_anatomic_features", "yes", ""), ("display", "shade", "shade"), ("display", "hidden", ""), ("search_path", "demo", "other") },
                compare.Left.Zip(compare.Right, (l, r) => (l.Key, l.Value, r.Value)));
            Assert.Equal(new[] { false, true, false, false }, compare.Left.Select(x => x.IsEquals));
            Assert.Equal(new[] { "shade", "hidden" }, duplicates.Select(x => x.Value));
            var name = environment.Right.Single(x => x.Key.Equals("GARDENOR_PROJECT_NAME", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(("Demo", false), (name.Value, name.IsEquals));
            Assert.True(environment.Left.Single(x => x.Key.Equals("PATH", StringComparison.OrdinalIgnoreCase)).IsEquals);
            Assert.Equal(new[] { "mapkey $F2 @MAPKEY_LABELSave;\\\nmapkey(continued) ~ Command `ProCmdModelSave`;\n" },
                projects.Single(x => x.PrjName == "Mapkeys").Model.GetConfigData().Where(x => x.Key == "mapkey").Select(x => x.Value));
        }

        /// <summary>
        /// Asked to validate its projects again (the pipe command that the Configurator's save
        /// and the refresh item lead to), the Starter reads sut.db again and lists a project added
        /// since the first load.
        /// </summary>
        [Fact]
        public void Refresh_ListsAProjectAddedSinceTheLoad()
        {
            NewProject("First");
            LoadProjects();
            NewProject("Second");

            new GTServiceContract().InvokeStartValidateProjects();

            Assert.Equal(new[] { "First", "Second" }, SimpleIoc.Default.GetInstance<GTProjectRegistry>().Select(x => x.PrjName).OrderBy(x => x));
        }

        /// <summary>
        /// The Creo language the user picks in a project's customization is kept in
        /// gardenorConf.db and applied to the project when the list is built again. Filtered to
        /// the installation, the languages offered are those of its text folders, the mainland
        /// Chinese folder giving simplified Chinese.
        /// </summary>
        [Fact]
        public void Customization_ChosenLanguage_IsKeptForTheNextLoad()
        {
            var settings = _db.GetSystemEnv(1);
            settings.DisplayLangSel = GTYesNo.Yes;
            settings.FilterCreoLang = GTYesNo.Yes;
            _db.SaveSystemEnv(settings);
            var text = Path.Combine(Creo, "Parametric", "text");
            foreach (var lang in new[] { "german", "chinese_cn" })
                Directory.CreateDirectory(Path.Combine(text, lang));
            var id = NewProject("Demo").IntProjectId;
            try
            {
                var project = (Core.DApp.Creo.GTCreoProject)LoadProjects().Single();
                Assert.Equal(new[] { GTCreoLangId.None, GTCreoLangId.System, GTCreoLangId.German, GTCreoLangId.ChinesiseSimple }, project.Model.InstalledLang.ToArray());
                // As the language box offers the installed languages.
                project.Model.Lang = project.Model.InstalledLang.Single(x => x == GTCreoLangId.German);

                project = (Core.DApp.Creo.GTCreoProject)LoadProjects().Single();

                Assert.Equal(((int)GTCreoLangId.German).ToString(), project.Prj.TxtLangId);
                Assert.Equal(GTCreoLangId.German, project.Model.Lang);
            }
            finally
            {
                GTConfigDb.Instance.RemoveUserCustomization(id, "txtLANGID");
                Directory.Delete(text, true);
            }
        }

        /// <summary>
        /// Drafting installations (the keys of their projects) compare by release before the
        /// service tag: a later release is higher whatever letter an older one's tag has.
        /// </summary>
        [Fact]
        public void DraftingVersions_ReleaseOutweighsTheServiceTag()
        {
            var strategy = new GTDraftingStrategy("20.2");

            Assert.True(strategy.ConvertToComparableVersion("20.1 M3") < strategy.ConvertToComparableVersion("20.2 U1"));
        }

        /// <summary>
        /// The unit picker (its view model, GTUnitsViewModel) offers the root units open to
        /// the user, a locked one left out; the unit chosen there is saved and taken up with its
        /// own settings, and named to the programs started from here.
        /// </summary>
        [Fact]
        public void Units_ChosenUnitIsRestoredWithItsSettings()
        {
            _db.MakeAdvancedExtensions();
            GTGlobals.ResetGardenorStati();
            var plant = RootUnit("Plant", "plant");
            var office = RootUnit("Office", "office");
            office.BlnLocked = GTYesNo.Yes;
            _db.SaveUnitGroup(office);
            var unitSettings = _db.GetSystemEnv(plant.IntSysEnvId ?? 0);
            unitSettings.ProeUserDir = Path.Combine(_root, "plant");
            _db.SaveSystemEnv(unitSettings);

            var units = new GTUnitsViewModel();
            Assert.Equal(new[] { "Plant" }, units.Select(x => x.Unit.TxtUnitName));
            units.Apply(new[] { units.CurrentUnit });
            // As the next start sets them (App.SetEnvironmentVariables).
            GTEnvironmentUtil.SetUnitEnvironmentVariables();

            Assert.Equal(new[] { "Plant" }, GTGlobals.CurrentUnits.Select(x => x.Unit.TxtUnitName));
            Assert.Equal(Path.Combine(_root, "plant"), GTGlobals.SystemEnv.ProeUserDir);
            Assert.Equal("Plant", Environment.GetEnvironmentVariable("GARDENOR_UNIT_NAME"));
        }

        /// <summary>
        /// After a sync the administrator's unread messages (alert* in the environment's
        /// _Information) are opened through the shell, and the user-messages item counts them all,
        /// none unread. A message here is a script, which Mono's shell runs, leaving a mark.
        /// </summary>
        [Fact]
        public void AdminMessages_UnreadOnesOpenAfterASync_AndAreCountedRead()
        {
            var information = GTAppUtil.GetRootInformationDir();
            var marks = Path.Combine(_root, "opened.txt");
            foreach (var name in new[] { "alert1.sh", "alert2.sh", "readme.sh" })
            {
                Write(information, name, "#!/bin/sh\necho " + name + " >> " + marks + "\n");
                Process.Start("chmod", "+x " + Path.Combine(information, name)).WaitForExit();
            }
            var seen = new FileInfo(Path.Combine(information, "alert2.sh"));
            GTConfigDb.Instance.MessageRead("UserGlobal", seen.FullName, seen.Length, seen.LastWriteTimeUtc);

            // The service the program makes at its start (GTGlobals.UserMsgService) registers from
            // a task of its own, which may have run while another test had swapped the messenger:
            // this test makes the service anew, once registered, as the program's one.
            Messenger.Default.Unregister(GTGlobals.UserMsgService);
            var service = new GTUserMessageService();
            var count = new GTRequestAlertMessageCount();
            Assert.True(SpinWait.SpinUntil(() => { Messenger.Default.Send(count); return count.Count > 0; }, 10000));
            Messenger.Default.Send(new GTStartMessengerMsg());
            Messenger.Default.Send(new GTSyncFinishedMessage(1));
            count = new GTRequestAlertMessageCount();
            Messenger.Default.Send(count);
            Messenger.Default.Unregister(service);

            Assert.True(SpinWait.SpinUntil(() => File.Exists(marks), 10000));
            Thread.Sleep(500);
            Assert.Equal(new[] { "alert1.sh" }, File.ReadAllLines(marks));
            Assert.Equal((2, 0), (count.Count, count.UnreadCount));
        }

        /// <summary>
        /// "Under construction" pauses the sync and keeps the pause in gardenorConf.db for the
        /// next start; leaving it resumes the sync and drops the mark. "Start synchronization"
        /// runs the scheduled sync jobs at once (here a job of the test in the sync job's place).
        /// </summary>
        [Fact]
        public void Sync_PauseIsKept_ResumeDropsIt_ForceRunsTheJobs()
        {
            _added.AddRange(new[] { GTAppStates.UnderConstruction, GTAppStates.SyncPaused, GTAppStates.SyncEnabled });
            ForcedJob.Ran.Reset();
            var job = JobBuilder.Create<ForcedJob>().WithIdentity("forced", "sync").Build();
            GTQuartzScheduler.GetInstance().StartJobAsync(job, TriggerBuilder.Create().StartAt(DateTimeOffset.Now.AddDays(1)).Build(), false).Wait();

            Messenger.Default.Send(new GTAddAppStatus(GTAppStates.UnderConstruction));
            Assert.True(GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused));
            Assert.True(GTConfigDb.Instance.ContainsSynFlag());

            // As the menu sends it once the user agrees to leave construction.
            var remove = typeof(GTAddAppStatus).Assembly.GetType("Shared.Messages.GTRemoveAppStatus");
            typeof(IMessenger).GetMethods().Single(m => m.Name == "Send" && m.GetParameters().Length == 1 && m.GetGenericArguments().Length == 1)
                .MakeGenericMethod(remove).Invoke(Messenger.Default, new[] { Activator.CreateInstance(remove, GTAppStates.UnderConstruction, null) });
            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.SyncPaused));
            Assert.True(GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled));
            Assert.False(GTConfigDb.Instance.ContainsSynFlag());

            Messenger.Default.Send(new GTForceSynchronizationMessage());
            Assert.True(ForcedJob.Ran.Wait(10000));
            GTQuartzScheduler.GetInstance().StopJob(job.Key);
        }

        public sealed class ForcedJob : IJob
        {
            public static readonly ManualResetEventSlim Ran = new ManualResetEventSlim();

            public Task Execute(IJobExecutionContext context)
            {
                Ran.Set();
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// A Creo 7.0.2.0 installation as Creo's installer leaves it: Common Files with xtop.exe,
        /// Parametric\bin with parametric.exe, and its registry key with the values that the
        /// Creo definition reads.
        /// </summary>
        private static void InstallCreo(string dir)
        {
            var xtop = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xtop.exe");
            foreach (var file in new[] { Path.Combine(dir, "Common Files", "x86e_win64", "obj", "xtop.exe"), Path.Combine(dir, "Parametric", "bin", "parametric.exe") })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.Copy(xtop, file);
            }
            Directory.CreateDirectory(Path.Combine(dir, "Common Files", "text"));
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\PTC\Creo Parametric\7.0.2.0"))
            {
                key.SetValue("InstallDir", Path.Combine(dir, "Parametric"));
                key.SetValue("CommonFilesLocation", Path.Combine(dir, "Common Files"));
                key.SetValue("Release", "7.0.2.0");
                key.SetValue("DisplayName", "Creo Parametric 7.0.2.0");
            }
        }

        /// <summary>
        /// A root unit of the Configurator's unit tree (its tree entry, GTConfigGroup, lays out WPF
        /// margins when constructed, so only its id is set), open to the user.
        /// </summary>
        private GTUnitDto RootUnit(string name, string folder)
        {
            var unit = _db.CreateUnit(name, "", folder);
            var entry = (GTConfigGroup)FormatterServices.GetUninitializedObject(typeof(GTConfigGroup));
            typeof(GTConfigGroup).GetField("<Id>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(entry, unit.IntId);
            _db.AddUnitToRoot(entry);
            if (_db.GetUserByName(Environment.UserName) == null)
                _db.ImportUsers(new[] { new GTImportUsr { USERNAME = Environment.UserName } });
            var members = _db.CreateAccessGroup();
            _db.SaveAccessGroupForGroup(unit.IntId, members, GTAccessGroupType.Unit);
            _db.AddNamedUserToGroup(_db.GetUserByName(Environment.UserName).IntUserId, members.IntId);
            return unit;
        }

        /// <summary>
        /// A project (Demo in configuration/projects/demo) with its start key there: the licence of an
        /// education edition, from a licence server on this machine; the start keys are taken
        /// from the environment (SutSyncProekeys).
        /// </summary>
        private void DemoProject(string name = "Demo", string folder = "demo")
        {
            var settings = _db.GetSystemEnv(1);
            settings.SutSyncProekeys = GTPsfSyncType.Yes;
            _db.SaveSystemEnv(settings);
            var project = NewProject(name);
            project.TxtApplprojectdir = folder;
            _db.SaveProject(project);
            Write(Path.GetDirectoryName(GTAppUtil.GetUnitsFolder()), "projects/" + folder + "/parametric.psf",
                "ENV=CREOPMA_FEATURE_NAME=CREOPMA_Student6 ()\nENV=PTC_D_LICENSE_FILE=7788@localhost");
        }

        private GTCreoProjectDto NewProject(string name) =>
            _db.SaveProject(GTCreoProjectCreator.GenerateNewProject(new GTProjectGroup("Creo Parametric", 0, true, null, GTGroupType.Project), name));

        /// <summary>
        /// The headless load: the project builder (as App.AfterGuiLoaded makes it), the Init
        /// status, the load message; the projects the Starter lists.
        /// </summary>
        private List<IGTGenericProject> LoadProjects()
        {
            if (_builder == null)
                _builder = new GTProjectBuilder();
            Status(GTAppStates.Init);
            Messenger.Default.Send(new GTLoadProjectsMessage());
            return SimpleIoc.Default.GetInstance<GTProjectRegistry>().ToList();
        }

        /// <summary>
        /// Hands the project to the Starter as a second start does (the pipe's StartProject) and
        /// waits until its start has ended.
        /// </summary>
        private static void StartAndWait(string name)
        {
            var started = new ManualResetEventSlim();
            var recipient = new object();
            Messenger.Default.Register<GTCloseProgressDialogMessage>(recipient, m => started.Set());
            try
            {
                new GTServiceContract().StartProject(name);
                Assert.True(started.Wait(30000));
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }

        private void Status(GTAppStates state)
        {
            _added.Add(state);
            Messenger.Default.Send(new GTAddAppStatus(state));
        }

        private void Arg(string key, string value)
        {
            _args.Add(key);
            GTGlobals.CmdArgs[key] = value;
        }

        private static void Write(string dir, string file, string text)
        {
            var path = Path.Combine(dir, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
