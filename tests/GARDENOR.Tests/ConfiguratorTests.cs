using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;
using Api.Enums.SUT;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Configurator.UI;
using GARDENOR.Core;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Import;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.UI;
using GARDENOR.Shared.Util;
using GARDENOR.Shared.ViewModel.Controls;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
using SyncStatusStandIn;
using Xunit;

namespace GARDENOR.Tests
{
    /// <summary>
    /// The Configurator's jobs through its view models, project creators and menu handlers as the
    /// program joins them, on a sut.db made from the shipped schema in DataBaseTests' environment.
    /// The user's answer to every question (GTAskUserMessage, which GTAbstractMainViewModel shows
    /// as a dialog) is yes. The views themselves need WPF and are not built here: where a view
    /// holds a job's step, the test makes the calls that the view's handler makes.
    /// </summary>
    [Collection("sut.db")]
    public class ConfiguratorTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gardenor-conf-" + Guid.NewGuid().ToString("N"));
        private readonly IGTDataBase _db = GTDataBase.GetInstance();
        private readonly List<string> _questions = new List<string>();

        static ConfiguratorTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(DataBaseTests).TypeHandle);
        }

        public ConfiguratorTests()
        {
            GTGlobals.Init("", "");
            DispatcherHelper.Initialize();
            if (!SimpleIoc.Default.IsRegistered<GTProjectRegistry>())
                new GTViewModelLocator();
            _db.ChangeDatabase(DataBaseTests.MakeSutDb(_dir));
            GTGlobals.SetTestEnv(null, null);
            GTGlobals.ResetGardenorStati();
            Messenger.Default.Register<GTAskUserMessage>(this, m =>
            {
                _questions.Add((string)typeof(GTAskUserMessage).GetField("_title", Private).GetValue(m));
                m.Callback?.Invoke(MessageDialogResult.Affirmative);
            });
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            GTGlobals.SetTestEnv(null, null);
            GTGlobals.ResetGardenorStati();
            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_dir, "empty")));
        }

        private void Reopen() => _db.ChangeDatabase(_db.DatabasePath);

        /// <summary>A project page group of a Creo application, as GTProjectUi makes it.</summary>
        private static GTProjectGroup Group(GTCreoAppId app) =>
            new GTProjectGroup(app.ToString(), (int)app, true, new GTCreoProjectCreator(), GTGroupType.Project);

        /// <summary>An instance of one of the program's internal types (messages, creators).</summary>
        private static object New(string type, params object[] args) =>
            Activator.CreateInstance(typeof(GTDataBase).Assembly.GetType(type), Private | BindingFlags.Public, null, args, null);

        private static void Send(object message) =>
            typeof(IMessenger).GetMethods().Single(m => m.Name == "Send" && m.GetParameters().Length == 1 && m.GetGenericArguments().Length == 1)
                .MakeGenericMethod(message.GetType()).Invoke(Messenger.Default, new[] { message });

        /// <summary>
        /// The Configurator starts on the main server's database (App.StartingDatabase), its
        /// edits enable the Save item, Save publishes the database to the main server, Revert drops
        /// what was not published, and at exit the user is asked to publish what is left; a fresh
        /// start then loads the edited projects from the server.
        /// </summary>
        [Fact]
        public void Publish_ThenAFreshLoadFromTheServer_GivesTheEditedProjects()
        {
            var server = Path.Combine(_dir, "server");
            var serverDb = DataBaseTests.MakeSutDb(GTAppUtil.GetDatabaseFolder(server, true));
            GTGlobals.SetTestEnv(new List<GTSyncServerDto> { new GTSyncServerDto { IntId = 1, IsMain = true, TxtPath = server, Active = GTYesNo.Yes } }, new GTTblSystemEnvDto());
            // What the run-mode voter sends when the Admin status is added.
            Send(New("Shared.Messages.GTAdminModeMessage", true));
            _db.CopyDbFromMain();
            var creator = new GTCreoProjectCreator();
            creator.CreateNew(Group(GTCreoAppId.Parametric));

            // The Save item's command (GTAdminMainViewModel.SaveCmd).
            var published = false;
            Send(New("Shared.Messages.GTSaveDatabaseMessage", new Action<bool, string>((ok, error) => published = ok)));
            Assert.True(published);

            creator.CreateNew(Group(GTCreoAppId.Parametric));
            var menu = (GTAdminSettingsMenu)FormatterServices.GetUninitializedObject(typeof(GTAdminSettingsMenu));
            typeof(GTAdminSettingsMenu).GetMethod("Revert", Private).Invoke(menu, new object[] { null, null });
            Assert.Equal(new[] { "New Project" }, _db.GetProjects().Select(x => x.TxtProjectName));

            creator.Copy(_db.GetProjectByProjectName("New Project"));
            // The database's handler of GTPreShutdownMessage, which App sends at the
            // Configurator's exit (sent to it alone: other handlers end the sync and licences).
            var exited = false;
            typeof(GTAbstractDataBase).GetMethod("CopyDbBack", Private).Invoke(_db, new object[] { new GTPreShutdownMessage(() => exited = true) });
            Assert.True(exited);
            Assert.Contains("Dialog_Database_Changed", _questions);

            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_dir, "next")));
            _db.CopyDbFromMain();
            Assert.Equal(new[] { "Copy of New Project", "New Project" }, _db.GetProjects().Select(x => x.TxtProjectName).OrderBy(x => x));
            Assert.Equal(File.ReadAllBytes(serverDb), File.ReadAllBytes(_db.DatabasePath));
        }

        /// <summary>
        /// Save to a main server whose database folder cannot be written reports the failure
        /// to the Save item (which then shows the error) instead of never answering.
        /// </summary>
        [Fact]
        public void Publish_ToAServerThatCannotBeWritten_ReportsTheFailure()
        {
            GTGlobals.SetTestEnv(new List<GTSyncServerDto> { new GTSyncServerDto { IntId = 1, IsMain = true, TxtPath = Path.Combine(_dir, "missing"), Active = GTYesNo.Yes } }, new GTTblSystemEnvDto());
            Send(New("Shared.Messages.GTAdminModeMessage", true));

            bool? published = null;
            Send(New("Shared.Messages.GTSaveDatabaseMessage", new Action<bool, string>((ok, error) => published = ok)));
            Assert.False(published);
        }

        /// <summary>
        /// The project page's creators name new projects and copies after the ones there
        /// are and copy a project's settings; an app (FreeStyle project) is made after the
        /// Advanced Extension question. The page deletes a project, and a drop on its list writes
        /// the new place through the project's sortable view model (GTFilteredProjects.Drop; the
        /// project objects it sorts need an installed Creo).
        /// </summary>
        [Fact]
        public void Projects_CreatorsNameCreateAndCopy_DeleteAndResort()
        {
            var creo = Group(GTCreoAppId.Direct);
            creo.Creator.CreateNew(creo);
            creo.Creator.CreateNew(creo);
            var template = _db.GetProjectByProjectName("New Project");
            template.TxtComment = "template";
            _db.SaveProject(template);
            creo.Creator.Copy(template);
            var apps = new GTProjectGroup("Apps", 10, true, (IGTProjectCreator)New("GARDENOR.Shared.DApp.FreeStyle.GTFreeStyleProjectCreator"), GTGroupType.Project);
            apps.Creator.CreateNew(apps);
            apps.Creator.Copy(_db.GetFreeStyleProjects().Single());
            Reopen();

            Assert.Equal(new[] { "Global_Lic_Warning" }, _questions);
            Assert.Equal(new[] { "Copy of New Project", "New Project", "New Project (1)" }, _db.GetProjects().Select(x => x.TxtProjectName).OrderBy(x => x));
            var copied = _db.GetProjects().Single(x => x.TxtProjectName == "Copy of New Project");
            Assert.Equal(("template", ((int)GTCreoAppId.Direct).ToString()), (copied.TxtComment, copied.TxtCreoappid));
            Assert.Equal(new[] { "Copy of New Project", "New Project" }, _db.GetFreeStyleProjects().Select(x => x.ProjectName).OrderBy(x => x));

            _db.DeleteProjectById(_db.GetProjectByProjectName("New Project (1)").IntProjectId);
            var sortable = new GTCreoProjectViewModel();
            sortable.FetchData(copied.IntProjectId);
            sortable.SortPos = 2;
            Reopen();
            Assert.Equal(new[] { "Copy of New Project", "New Project" }, _db.GetProjects().Select(x => x.TxtProjectName).OrderBy(x => x));
            Assert.Equal(2, _db.GetProjectById(copied.IntProjectId).SortPos);
        }

        /// <summary>
        /// The create dialog's groups (a computer group and a user group, each with settings of
        /// its own, and a unit put under the root of the unit tree), a user added to the user group
        /// (GTAddUserControl) and the global page's delete.
        /// The page lists them as GTConfigGroup, whose icons need WPF: the database's lists stand
        /// in for it.
        /// </summary>
        [Fact]
        public void ConfigGroups_CreatedWithTheirSettings_UserJoins_AndDeleted()
        {
            var create = (IGTDataBaseCreate)_db;
            var computers = create.CreateComputerGroup("Workshop", "");
            var users = create.CreateUserGroup("Designers", "");
            var unit = create.CreateUnit("Plant", "", "plant");
            var root = (GTConfigGroup)FormatterServices.GetUninitializedObject(typeof(GTConfigGroup));
            typeof(GTConfigGroup).GetField("<Id>k__BackingField", Private).SetValue(root, unit.IntId);
            _db.AddUnitToRoot(root);
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "anna" } });
            GTUserGroupEntryViewModel.OnAddUserToGroup(_db.GetUserByName("anna").IntUserId, _db.GetUserGroupsAsList().Single(x => x.Id == users.IntUserGroupId));
            Reopen();

            Assert.Equal(users.IntUserGroupId, _db.GetUserByName("anna").IntUserGroupId);
            Assert.Equal(new[] { "Workshop" }, _db.GetAllComputerGroups().Select(x => x.TxtComputerGroupName));
            Assert.Equal(new[] { "Designers" }, _db.GetAllUserGroup().Select(x => x.TxtUserGroupName));
            Assert.Equal(new[] { "Plant" }, _db.GetAllUnits().Select(x => x.TxtUnitName));
            Assert.True(_db.CheckChildUnitIsInTree(-1, unit.IntId));
            Assert.Equal(4, _db.GetSysEnvs().Count);

            _db.DeleteComputerGroup(computers.IntComputerGroupId);
            _db.DeleteUserGroup(users.IntUserGroupId);
            _db.DeleteUnit(unit.IntId);
            Reopen();
            Assert.Empty(_db.GetAllComputerGroups());
            Assert.Empty(_db.GetAllUserGroup());
            Assert.Empty(_db.GetAllUnits());
            Assert.False(_db.CheckChildUnitIsInTree(-1, unit.IntId));
            Assert.DoesNotContain(_db.GetSysEnvs(), x => x.IntSystemEnvId == computers.IntSystemEnvId || x.IntSystemEnvId == users.IntSystemEnvId);
        }

        /// <summary>
        /// The admin menu's export writes users and computers as XML records, and its import
        /// reads them into another database (replacing what is there) as the same users and
        /// computers, groups included.
        /// </summary>
        [Fact]
        public void XmlExportThenImport_GivesTheSameUsersAndComputers()
        {
            _db.ImportUsers(new[]
            {
                new GTImportUsr { USERNAME = "anna", EMAIL = "anna@example.org", USERGROUP = "Designers", ALIAS = "Anna A.", ALIASLONG = "Anna Andersen", ALIASSHORT = "AA", DESCRIPTION = "lead" },
                new GTImportUsr { USERNAME = "bob", USERGROUP = "" }
            });
            _db.ImportCmps(new[] { new GTImportCmp { COMPUTERNAME = "PC-042", COMPUTERGROUP = "Workshop", DESCRIPTION = "bench" } });
            var menu = typeof(GTAdminSettingsMenu);
            Func<string, object, string> export = (file, records) =>
            {
                var path = Path.Combine(_dir, file);
                var serialize = menu.GetMethod("SerializeObject", Private).MakeGenericMethod(records.GetType());
                File.WriteAllText(path, (string)serialize.Invoke(null, new[] { records }));
                return path;
            };
            var users = export("userExport.xml", GTExportUtil.AsImportUser(_db.GetAllUser()));
            var computers = export("computerExport.xml", GTExportUtil.AsImportCmp(_db.GetAllComputer()));
            Func<string> describe = () => string.Join(" | ",
                _db.GetAllUser().Select(u => string.Join(",", u.TxtUserName, u.TxtEmail, u.IntUserGroupId == null ? "" : _db.GetUserGroup((long)u.IntUserGroupId).TxtUserGroupName, u.TxtSutAlias, u.TxtSutAliasLong, u.TxtSutAliasShort, u.TxtComment))
                    .Concat(_db.GetAllComputer().Select(c => string.Join(",", c.TxtComputerName, c.IntComputerGroupId == null ? "" : _db.GetComputerGroup((long)c.IntComputerGroupId).TxtComputerGroupName, c.TxtComment)))
                    .OrderBy(x => x));
            var before = describe();
            Assert.Contains("anna,anna@example.org,Designers,Anna A.,Anna Andersen,AA,lead", before);

            _db.ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_dir, "other")));
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "carl" } });
            menu.GetMethod("ImportUsers", Private).Invoke(null, new[] { menu.GetMethod("GetImportUsrs", Private).Invoke(null, new object[] { users }) });
            menu.GetMethod("ImportComputer", Private).Invoke(null, new[] { menu.GetMethod("GetImportCmps", Private).Invoke(null, new object[] { computers }) });
            Reopen();

            Assert.Equal(before, describe());
        }

        /// <summary>
        /// The rights page's right group gets its rights and, through the authorization group
        /// chosen for it, its users: a member sees the group's rights, another user does not.
        /// </summary>
        [Fact]
        public void RightGroup_ItsRightsReachTheUsersOfItsAuthorizationGroup()
        {
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "anna" }, new GTImportUsr { USERNAME = "bob" } });
            var group = new GTRightGroupViewModel().CreateGroup();
            var rights = new GTRightRightGroupViewModel();
            rights.Fetch(group.IntRightGroupId);
            rights.PauseSyncRight = true;
            rights.CanBorrowLicenses = true;
            rights.CanDisableUserConfigs = true;
            var role = _db.CreateAccessGroup();
            var usage = new GTAccessGroupUsageViewModel();
            usage.FetchData(group.IntRightGroupId, GTAccessGroupType.UserRights);
            usage.AccessGroup = usage.AccessGroups.Single(x => x.IntId == role.IntId);
            GTUserGroupEntryViewModel.OnAddNamedUserToGroup(_db.GetUserByName("anna").IntUserId, role.IntId);
            // A computer member whose id is bob's user id gives bob nothing.
            _db.ImportCmps(new[] { new GTImportCmp { COMPUTERNAME = "PC-1" }, new GTImportCmp { COMPUTERNAME = "PC-2" } });
            GTUserGroupEntryViewModel.OnAddNamedComputerToGroup(_db.GetAllComputer().Single(x => x.IntComputerId == _db.GetUserByName("bob").IntUserId).IntComputerId, role.IntId);
            Reopen();

            var anna = new GTUserRightDetailsViewModel(_db.GetUserByName("anna").IntUserId);
            var bob = new GTUserRightDetailsViewModel(_db.GetUserByName("bob").IntUserId);
            Assert.Equal((true, true, false), (anna.PauseSyncRight, anna.CanBorrowLicenses, anna.GtfcAdminRight));
            Assert.Equal((false, false), (bob.PauseSyncRight, bob.CanBorrowLicenses));
            rights.Fetch(group.IntRightGroupId);
            Assert.True(rights.PauseSyncRight && rights.CanBorrowLicenses && !rights.CanSeeAnalyze);
            Assert.True(rights.CanDisableUserConfigs);
        }

        /// <summary>
        /// The resource page's licence server and PSF key lists create, edit and delete their
        /// entries; a key is given to a project by ticking it in the project's key list.
        /// </summary>
        [Fact]
        public void LicenceServersAndPsfKeys_CreatedEditedDeleted_KeyAssignedToAProject()
        {
            var servers = new GTCreoLicServerViewModel();
            servers.CreateNew();
            servers.CreateNew();
            servers.CurrentLicServer.CreoLicServer = "7788@licence";
            _db.UpdateCreoLicServer(servers.CurrentLicServer);
            servers.OnDelete(servers.LicServer.First(x => x.IntId != servers.CurrentLicServer.IntId));
            var keys = new GTCreoPsfKeysViewModel();
            keys.CreateNew();
            keys.CurrentPsf.PsfKeyName = "direct.psf";
            _db.UpdateCreoPsfFile(keys.CurrentPsf);
            var project = _db.SaveProject(GTCreoProjectCreator.GenerateNewProject(Group(GTCreoAppId.Parametric), "Licensed"));
            var usage = new GTPsfGroupViewModel();
            usage.Fetch(project.IntProjectId, GTAccessGroupType.Project);
            usage.Single(x => x.KeyId == keys.CurrentPsf.IntId).Active = true;
            Reopen();

            Assert.Equal(new[] { "7788@licence" }, new GTCreoLicServerViewModel().LicServer.Select(x => x.CreoLicServer));
            Assert.Equal(new[] { "direct.psf" }, _db.GetPsfKeyForProject(project.IntProjectId, GTAccessGroupType.Project).Select(x => x.PsfKey));
            usage.Fetch(project.IntProjectId, GTAccessGroupType.Project);
            usage.Single().Active = false;
            new GTCreoPsfKeysViewModel().OnDelete(keys.CurrentPsf);
            Reopen();
            Assert.Empty(_db.GetPsfKeyForProject(project.IntProjectId, GTAccessGroupType.Project));
            Assert.Empty(new GTCreoPsfKeysViewModel().PsfKeys);
        }

        /// <summary>
        /// The sync server page refreshes the satellites from the main server's status
        /// service (the stand-in, at the main server's RestBase): the database then holds exactly
        /// the satellites listed there, with their shares, and the page shows their display names;
        /// disabling satellites is kept in the global settings; a satellite listed in other letter
        /// case keeps its record.
        /// </summary>
        [Fact]
        public void SatelliteRefresh_DatabaseHoldsExactlyTheListedSatellites()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var main = _db.GetSyncServer(1);
            main.TxtPath = Path.Combine(_dir, "server");
            main.RestBase = "http://127.0.0.1:" + port;
            _db.SaveSyncServer(main);
            _db.SaveSyncServer(new GTSyncServerDto { TxtServername = "sat-old", DisplayName = "Old", TxtPath = @"\\sat-old\env" });
            _db.SaveSyncServer(new GTSyncServerDto { TxtServername = "sat-a", DisplayName = "A", TxtPath = @"\\sat-a\env" });
            var page = new GTSyncServerResourceViewModel();
            using (var service = new SyncStatusServer(port, new[] { new[] { "sat-a", "Satellite A", @"\\sat-a\env" }, new[] { "sat-b", "Satellite B", @"\\sat-b\env" } }))
            {
                service.Start();
                page.FetchData();
                page.UpdateSatellites();
                page.DisableSatServer = true;
            }
            Reopen();

            Assert.Equal(new[] { "sat-a Satellite A", "sat-b Satellite B" }, page.SatelliteServer.Select(x => $"{x.TxtServername} {x.DisplayName}").OrderBy(x => x));
            Assert.Equal(new[] { @"sat-a \\sat-a\env", @"sat-b \\sat-b\env" },
                _db.GetSyncServers().Where(x => x.IntId != 1).Select(x => $"{x.TxtServername} {x.TxtPath}").OrderBy(x => x));
            Assert.True(_db.GetSystemEnv(1).DisableSatServer);

            var satA = _db.GetSyncServers().Single(x => x.TxtServername == "sat-a").IntId;
            using (var service = new SyncStatusServer(port, new[] { new[] { "SAT-A", "Satellite A", @"\\sat-a\env" }, new[] { "sat-b", "Satellite B", @"\\sat-b\env" } }))
            {
                service.Start();
                page.FetchData();
                page.UpdateSatellites();
            }
            Assert.Equal(new[] { satA }, _db.GetSyncServers().Where(x => string.Equals(x.TxtServername, "sat-a", StringComparison.OrdinalIgnoreCase)).Select(x => x.IntId));
        }

        /// <summary>
        /// A group's sync area (GTSyncServerControl) switched to Daily at a time stores that
        /// schedule in the group's settings, which the sync job reads, and leaves the group's
        /// sync switch inherited.
        /// </summary>
        [Fact]
        public void SyncSettings_DailyScheduleIsSaved_SyncSwitchStaysInherited()
        {
            var main = _db.GetSyncServer(1);
            main.TxtPath = @"\\main\env";
            _db.SaveSyncServer(main);
            var group = (long)((IGTDataBaseCreate)_db).CreateComputerGroup("Workshop", "").IntSystemEnvId;
            var sync = new GTSyncServerViewModel();
            sync.FetchData(group);
            sync.SyncType = GTSyncCronType.Daily;
            sync.SyncTime = "6:30";
            Reopen();

            var env = _db.GetSystemEnv(group);
            Assert.Equal((GTSyncCronType.Daily, "6", "30", GTYesNo.Inherit), (env.SyncCronType, env.SyncHour, env.SyncMinute, env.SyncActive));
        }

        /// <summary>
        /// The grouping page creates a custom grouping, the add dialog puts a project into
        /// it (and no longer offers it), and the page deletes the grouping again.
        /// </summary>
        [Fact]
        public void ProjectGrouping_CreatedFilledAndDeleted()
        {
            var project = _db.SaveProject(GTCreoProjectCreator.GenerateNewProject(Group(GTCreoAppId.Parametric), "Grouped"));
            var page = new GTProjectGroupingViewModel();
            page.CreateNew();
            var grouping = page.CurrentProjectGrouping;
            var offered = new GTProjectGroupEntryViewModel();
            offered.LoadAllProjectsNotInGrouping(grouping);
            var entry = offered.Single(x => x.Id == project.IntProjectId);
            GTProjectGroupEntryViewModel.OnAddProjectToGrouping(entry.Id, entry.ProjectType, grouping);
            Reopen();

            Assert.Equal(new[] { project.IntProjectId }, _db.GetProjectsForCustomGroup(grouping.IntId).Select(x => x.PrjId));
            offered.LoadAllProjectsNotInGrouping(grouping);
            Assert.DoesNotContain(offered, x => x.Id == project.IntProjectId);
            page.FetchData();
            page.OnDelete(page.ProjectGroups.Single(x => x.IntId == grouping.IntId));
            Assert.DoesNotContain(_db.GetProjectGrouping(), x => x.IntId == grouping.IntId);
        }

        /// <summary>
        /// Answering yes to the Advanced Extension question backs the database up on the main
        /// server (BackupBeforeUpgrade, the state before) and then turns the extension on.
        /// </summary>
        [Fact]
        public void AdvancedExtension_BackupExistsAndTheFlagIsSet()
        {
            var server = Path.Combine(_dir, "server");
            GTGlobals.SetTestEnv(new List<GTSyncServerDto> { new GTSyncServerDto { IntId = 1, IsMain = true, TxtPath = server, Active = GTYesNo.Yes } }, new GTTblSystemEnvDto());
            var answer = MessageDialogResult.Negative;

            GTGlobals.CheckAdvancedExtensions("Global_Lic_Warning", "Global_Lic_Warning_Unit", ret => answer = ret);

            Assert.Equal(MessageDialogResult.Affirmative, answer);
            Assert.Contains(GTGardenorStatus.AdvancedExt, GTGlobals.GardeNorStati);
            var backup = Directory.GetFiles(GTAppUtil.GetDatabaseBackupFolder(server, true)).Single();
            _db.ChangeDatabase(backup);
            Assert.DoesNotContain(_db.GetAllGardenorStati(), x => x.GardenorStatusType == GTGardenorStatus.AdvancedExt && x.IntValue == 1);
        }

        /// <summary>
        /// The admin menu's local copy copies the environment from the sync destination to
        /// &lt;environment&gt;_local (in the progress dialog's callback) and takes the sync servers out
        /// of the copy's database; the change-database dialog opens the database chosen in it.
        /// </summary>
        [Fact]
        public void LocalCopy_LeavesNoSyncServer_AndChangeDatabase_OpensTheChosenOne()
        {
            var destination = Path.Combine(_dir, "local");
            var settings = _db.GetSystemEnv(1);
            settings.SyncDestination = destination;
            _db.SaveSystemEnv(settings);
            var main = _db.GetSyncServer(1);
            main.TxtServername = "main";
            main.TxtPath = @"\\main\share";
            _db.SaveSyncServer(main);
            var environment = Path.Combine(destination, GTAppUtil.GetAppSystem(), "configuration", "database");
            Directory.CreateDirectory(environment);
            File.Copy(_db.DatabasePath, Path.Combine(environment, "sut.db"));
            using (var closed = new ManualResetEventSlim())
            {
                Messenger.Default.Register<GTOpenProgressDialogMessage>(this, m => m.DoCallback());
                Messenger.Default.Register<GTCloseProgressDialogMessage>(this, m => closed.Set());
                typeof(GTAbstractSettingsMenu).GetMethod("CreateLocalCopy", Private)
                    .Invoke(FormatterServices.GetUninitializedObject(typeof(GTAdminSettingsMenu)), new object[] { null, null });
                Assert.True(closed.Wait(30000));
            }

            _db.ChangeDatabase(Path.Combine(destination, GTAppUtil.GetAppSystem() + "_local", "configuration", "database", "sut.db"));
            var copied = _db.GetSyncServer(1);
            Assert.Equal((GTYesNo.No, null, null), (copied.Active, copied.TxtPath, copied.TxtServername));

            var chosen = DataBaseTests.MakeSutDb(GTAppUtil.GetDatabaseFolder(), "other.db");
            var dialog = new GTChangeDatabaseDialogModelView();
            typeof(GTChangeDatabaseDialogModelView).GetMethod("FetchData", Private).Invoke(dialog, null);
            dialog.SelectedDb = dialog.Dbs.Single(x => x == chosen);
            dialog.SendChangeDbCommand.Execute(null);
            Assert.Equal(chosen, _db.DatabasePath);
            File.Delete(chosen);
        }
    }
}
