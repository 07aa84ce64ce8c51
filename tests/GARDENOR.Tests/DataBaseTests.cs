using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Import;
using GARDENOR.Shared.Util;
using Shared;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Messages;
using Shared.Util;
using Xunit;

namespace GARDENOR.Tests
{
    /// <summary>
    /// GARDENOR's databases: sut.db through GTDataBase as the program opens it (ChangeDatabase),
    /// made in a temp folder from the shipped schema 001_GARDENOR/db/sut.sql, and gardenorConf.db
    /// through GTConfigDb. One environment folder (…/demo/software/GARDENOR.exe) serves as the
    /// environment root the program looks for.
    /// </summary>
    [Collection("sut.db")]
    public class DataBaseTests : IDisposable
    {
        private static readonly string Temp = Path.Combine(Path.GetTempPath(), "gardenor-db-" + Guid.NewGuid().ToString("N"));
        private readonly string _dir = Path.Combine(Temp, Guid.NewGuid().ToString("N"));
        private readonly IGTDataBase _db;

        static DataBaseTests()
        {
            Directory.CreateDirectory(Path.Combine(Temp, "demo", "software"));
            File.WriteAllText(Path.Combine(Temp, "demo", "software", "GARDENOR.exe"), "");
            Environment.CurrentDirectory = Path.Combine(Temp, "demo", "software");
            GTAppUtil.SetAppData(Path.Combine(Temp, "appdata"));
            GTGlobals.Configure();
        }

        public DataBaseTests()
        {
            _db = GTDataBase.GetInstance();
            _db.ChangeDatabase(MakeSutDb(_dir));
        }

        public void Dispose()
        {
            GTGlobals.ResetSyncServer();
        }

        /// <summary>
        /// As the README says: the schema is run into a new file, which then gets the password
        /// GARDENOR opens sut.db with.
        /// </summary>
        internal static string MakeSutDb(string dir, string name = "sut.db")
        {
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, name);
            File.Delete(file);
            var password = (string)typeof(GTAbstractDataBase).GetField("Pwd", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sut.sql"));
                    command.ExecuteNonQuery();
                }
                connection.ChangePassword(password);
            }
            return file;
        }

        private void Reopen() => _db.ChangeDatabase(_db.DatabasePath);

        private GTCreoProjectDto NewCreoProject(string name) =>
            _db.SaveProject(GTCreoProjectCreator.GenerateNewProject(new GTProjectGroup("Creo", 1, true, null, GTGroupType.None), name));

        [Fact]
        public void Projects_AddCopyDeleteResort_PersistAndReadBack()
        {
            var creo = NewCreoProject("Beta");
            var copy = _db.SaveProject(GTCreoProjectCreator.CopyProject(creo, "Copy of"));
            var freeStyle = _db.SaveFreeStyleProject(new GTFreeStyleProjectDto { ProjectName = "Alpha", DisplayName = "Alpha", Executable = "notepad.exe", SortPos = -1 });
            _db.DeleteProjectById(creo.IntProjectId);
            copy.SortPos = 1;
            freeStyle.SortPos = 0;
            _db.SaveProject(copy);
            _db.SaveFreeStyleProject(freeStyle);

            Reopen();

            Assert.Equal(new[] { "Copy of Beta" }, _db.GetProjects().Select(x => x.TxtProjectName));
            Assert.Equal(1, _db.GetProjectById(copy.IntProjectId).SortPos);
            var stored = _db.GetFreeStyleProjectById(freeStyle.IntId);
            Assert.Equal(("notepad.exe", 0), (stored.Executable, stored.SortPos));
        }

        [Fact]
        public void Groups_UserComputerAndUserGroup_UserJoinsTheGroup()
        {
            var group = _db.CreateUserGroup("Designers");
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "anna" } });
            _db.ImportCmps(new[] { new GTImportCmp { COMPUTERNAME = "PC-042" } });
            _db.AddUserToGroup(_db.GetUserByName("anna").IntUserId, _db.GetUserGroupsAsList().Single(x => x.Id == group.IntUserGroupId));

            Reopen();

            Assert.Equal(group.IntUserGroupId, _db.GetUserByName("anna").IntUserGroupId);
            Assert.Equal(new[] { "Designers" }, _db.GetAllUserGroup().Select(x => x.TxtUserGroupName));
            Assert.Contains(_db.GetAllComputer(), x => x.TxtComputerName == "PC-042");
        }

        [Fact]
        public void Rights_ProjectRightForAGroup_HidesTheProjectFromUsersOutsideIt()
        {
            var project = NewCreoProject("Restricted");
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "anna" }, new GTImportUsr { USERNAME = "bob" } });
            var projectGroup = _db.CreateProjectGroup();
            var members = _db.CreateAccessGroup();
            _db.AddProjectToProjectGroup(project.IntProjectId, GTProjectType.Creo, _db.GetProjectGroupsAsList().Single(x => x.Id == projectGroup.IntProjectGroupId));
            _db.SaveAccessGroupForGroup(projectGroup.IntProjectGroupId, members, GTAccessGroupType.ProjectRights);
            _db.AddNamedUserToGroup(_db.GetUserByName("anna").IntUserId, members.IntId);

            Reopen();

            Assert.True(GTRightUtil.UserHasProjectRights(project.IntProjectId, GTProjectType.Creo, "anna"));
            Assert.False(GTRightUtil.UserHasProjectRights(project.IntProjectId, GTProjectType.Creo, "bob"));
            Assert.False(GTRightUtil.EveryoneHasProjectRights(project.IntProjectId, GTProjectType.Creo));
            Assert.Empty(_db.GetProjectForUser("bob"));
            Assert.Equal(new[] { "Restricted" }, _db.GetProjectForUser("anna").SelectMany(x => x.Value).Select(x => x.TxtProjectName));
        }

        [Fact]
        public void Resources_SyncServerAndCreoLicenceServerWithPsfKey_SavedAndReadBack()
        {
            var main = _db.GetSyncServer(1);
            main.TxtServername = "main";
            main.TxtPath = @"\\main\gardenor";
            _db.SaveSyncServer(main);
            var licenceServer = _db.CreateCreoLicServer();
            licenceServer.CreoLicServer = "7788@licence";
            _db.UpdateCreoLicServer(licenceServer);
            var key = _db.CreatePsfKey();
            key.PsfKeyName = "parametric.psf";
            _db.UpdateCreoPsfFile(key);
            var project = NewCreoProject("Licensed");
            _db.AddPsfToProject(new GTPsfKeyUsageDto(project.IntProjectId, key.IntId, key.DisplayName, key.Comment, key.PsfKeyName, 0, true, GTAccessGroupType.Project));

            Reopen();

            Assert.Equal(@"\\main\gardenor", _db.GetSyncServer(1).TxtPath);
            Assert.Equal("7788@licence", _db.GetPtcLicServerById(licenceServer.IntId).CreoLicServer);
            Assert.Equal(new[] { "parametric.psf" }, _db.GetPsfKeyForProject(project.IntProjectId, GTAccessGroupType.Project).Select(x => x.PsfKey));
        }

        [Fact]
        public void Save_SendsGTDbAfterSaveMessage()
        {
            var saves = 0;
            var recipient = new object();
            Messenger.Default.Register<GTDbAfterSaveMessage>(recipient, m => saves++);
            try
            {
                _db.CreateAccessGroup();
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }

            Assert.Equal(1, saves);
        }

        [Fact]
        public void ConfigDb_ProjectStartAndLastUnit_KeptAcrossTwoOpens()
        {
            var config = GTConfigDb.Instance;
            var start = typeof(GTConfigDb).Assembly.GetType("Shared.Messages.GTProjectStartMessage");
            typeof(IMessenger).GetMethods().Single(m => m.Name == "Send" && m.GetParameters().Length == 1 && m.GetGenericArguments().Length == 1)
                .MakeGenericMethod(start).Invoke(Messenger.Default, new[] { Activator.CreateInstance(start, 7L) });
            config.SaveLastUsedUnit(new[] { new GTTreeViewUnitItemDto { IntId = 3, Unit = new GTUnitDto { TxtUnitName = "Plant", Level = 1 } } });

            var reopened = (GTConfigDb)Activator.CreateInstance(typeof(GTConfigDb), true);

            Assert.Equal(1, reopened.GetStartCount(7));
            Assert.Equal(7, reopened.GetLastStartedProjectId());
            Assert.Equal(new[] { (3L, "Plant") }, reopened.LastUsedUnit().Select(x => (x.UnitId, x.Name)));
        }
    }
}
