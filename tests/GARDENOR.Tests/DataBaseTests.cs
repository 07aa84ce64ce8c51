/*
 * Tests GARDENOR's database layer against a fresh sut.db built from the shipped schema and locked
 * with the program's own password. The static constructor builds one temporary environment per
 * process. Each test instance then makes its own sut.db in a new subfolder and points the shared
 * GTDataBase instance at it. Reopen calls ChangeDatabase again on the same path, so checks run
 * after a fresh open. MakeSutDb is internal because LicenseTests and StartTests build their
 * databases with it too.
 */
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
        /// <summary>
        /// Static, so every instance in the process shares one root. _dir adds a second GUID per
        /// instance, e.g. Temp/&lt;guid2&gt;/sut.db.
        /// </summary>
        private static readonly string Temp = Path.Combine(Path.GetTempPath(), "gardenor-db-" + Guid.NewGuid().ToString("N"));
        private readonly string _dir = Path.Combine(Temp, Guid.NewGuid().ToString("N"));
        /// <summary>
        /// GetInstance hands out one object for all tests; the xUnit Collection("sut.db") keeps
        /// classes that share it from running in parallel.
        /// </summary>
        private readonly IGTDataBase _db;

        static DataBaseTests()
        {
            // The empty GARDENOR.exe under demo/software marks "demo" as the environment root;
            // StartTests expects GetAppSystem to return "demo".
            Directory.CreateDirectory(Path.Combine(Temp, "demo", "software"));
            File.WriteAllText(Path.Combine(Temp, "demo", "software", "GARDENOR.exe"), "");
            Environment.CurrentDirectory = Path.Combine(Temp, "demo", "software");
            // App data and the working folder are set before GTGlobals.Configure runs.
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
            // Removes any earlier file, so the schema always runs into an empty database;
            // File.Delete does nothing when the file is missing.
            File.Delete(file);
            // Reads the private static Pwd by reflection; if the field is renamed, GetField
            // returns null and this line throws NullReferenceException.
            var password = (string)typeof(GTAbstractDataBase).GetField("Pwd", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Opened without a password, so the schema is written first and the file is encrypted
            // afterwards by ChangePassword while the connection is still open.
            using (var connection = new SQLiteConnection("Data Source=" + file))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    // sut.sql must sit in the test output folder; ExecuteNonQuery runs the whole
                    // script in one call.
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
        public void Rights_ProjectRightForAGroup_HidesTheProjectFromUsersOutsideIt()
        {
            var project = NewCreoProject("Restricted");
            _db.ImportUsers(new[] { new GTImportUsr { USERNAME = "anna" }, new GTImportUsr { USERNAME = "bob" } });
            var projectGroup = _db.CreateProjectGroup();
            var members = _db.CreateAccessGroup();
            // The group is looked up again by its id because AddProjectToProjectGroup takes the
            // list's item, not the object CreateProjectGroup returned.
            _db.AddProjectToProjectGroup(project.IntProjectId, GTProjectType.Creo, _db.GetProjectGroupsAsList().Single(x => x.Id == projectGroup.IntProjectGroupId));
            // Only members of this ProjectRights access group may see the group's projects; only
            // anna is added.
            _db.SaveAccessGroupForGroup(projectGroup.IntProjectGroupId, members, GTAccessGroupType.ProjectRights);
            _db.AddNamedUserToGroup(_db.GetUserByName("anna").IntUserId, members.IntId);

            Reopen();

            Assert.True(GTRightUtil.UserHasProjectRights(project.IntProjectId, GTProjectType.Creo, "anna"));
            Assert.False(GTRightUtil.UserHasProjectRights(project.IntProjectId, GTProjectType.Creo, "bob"));
            Assert.False(GTRightUtil.EveryoneHasProjectRights(project.IntProjectId, GTProjectType.Creo));
            // bob gets an empty result, not one with an empty entry.
            Assert.Empty(_db.GetProjectForUser("bob"));
            Assert.Equal(new[] { "Restricted" }, _db.GetProjectForUser("anna").SelectMany(x => x.Value).Select(x => x.TxtProjectName));

            // A table that cannot be read while the database loads is read again on its next use.
            RenameTable("TblAccessGroupMember", "TblAway");
            // The order matters: the table is missing only during the open, and it is back before
            // the check at the next assert.
            Reopen();
            RenameTable("TblAway", "TblAccessGroupMember");
            Assert.True(GTRightUtil.UserHasProjectRights(project.IntProjectId, GTProjectType.Creo, "anna"));
        }

        private void RenameTable(string from, string to)
        {
            var password = (string)typeof(GTAbstractDataBase).GetField("Pwd", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // The password goes in the connection string because the file is encrypted by
            // MakeSutDb.
            using (var connection = new SQLiteConnection("Data Source=" + _db.DatabasePath + ";Password=" + password))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // Table names are concatenated, so only the fixed names from this class are
                // passed.
                command.CommandText = "ALTER TABLE " + from + " RENAME TO " + to;
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Save_SendsGTDbAfterSaveMessage()
        {
            var saves = 0;
            var recipient = new object();
            // A fresh recipient object is unregistered in finally, so the handler cannot count
            // saves made by other tests.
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
            // The message type is found by name in GTConfigDb's assembly, and the single-parameter
            // generic Send is invoked with project id 7 as a long.
            var start = typeof(GTConfigDb).Assembly.GetType("Shared.Messages.GTProjectStartMessage");
            typeof(IMessenger).GetMethods().Single(m => m.Name == "Send" && m.GetParameters().Length == 1 && m.GetGenericArguments().Length == 1)
                .MakeGenericMethod(start).Invoke(Messenger.Default, new[] { Activator.CreateInstance(start, 7L) });
            config.SaveLastUsedUnit(new[] { new GTTreeViewUnitItemDto { IntId = 3, Unit = new GTUnitDto { TxtUnitName = "Plant", Level = 1 } } });

            // The non-public constructor makes a second instance apart from Instance, so the
            // asserts read what the first instance stored.
            var reopened = (GTConfigDb)Activator.CreateInstance(typeof(GTConfigDb), true);

            Assert.Equal(1, reopened.GetStartCount(7));
            Assert.Equal(7, reopened.GetLastStartedProjectId());
            Assert.Equal(new[] { (3L, "Plant") }, reopened.LastUsedUnit().Select(x => (x.UnitId, x.Name)));
        }
    }
}
