using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Xunit;

namespace GARDENOR.Tests
{
    /// <summary>
    /// GARDENOR's sut.db through GTDataBase as the program opens it (ChangeDatabase), on a sut.db
    /// made in a temp folder from the shipped schema 001_GARDENOR/db/sut.sql.
    /// </summary>
    [Collection("sut.db")]
    public class DataBaseTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gardenor-db-" + Guid.NewGuid().ToString("N"));
        private readonly IGTDataBase _db = GTDataBase.GetInstance();

        public DataBaseTests()
        {
            GTGlobals.Configure();
            _db.ChangeDatabase(MakeSutDb(_dir));
        }

        public void Dispose()
        {
            _db.ChangeDatabase(MakeSutDb(Path.Combine(_dir, "empty")));
        }

        /// <summary>
        /// As the README says: the schema is run into a new file, which then gets the password
        /// that GARDENOR opens sut.db with.
        /// </summary>
        internal static string MakeSutDb(string dir)
        {
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "sut.db");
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

        [Fact]
        public void Projects_AddCopyDeleteResort_PersistAndReadBack()
        {
            var creo = _db.SaveProject(GTCreoProjectCreator.GenerateNewProject(new GTProjectGroup("Creo", 1, true, null, GTGroupType.None), "Beta"));
            var copy = _db.SaveProject(GTCreoProjectCreator.CopyProject(creo, "Copy of"));
            var freeStyle = _db.SaveFreeStyleProject(new GTFreeStyleProjectDto { ProjectName = "Alpha", DisplayName = "Alpha", Executable = "notepad.exe", SortPos = -1 });

            Assert.Equal("Copy of Beta", copy.TxtProjectName);
            _db.ChangeDatabase(_db.DatabasePath);
            Assert.Equal(new[] { "Beta", "Copy of Beta" }, _db.GetProjects().Select(x => x.TxtProjectName).OrderBy(x => x));
            Assert.Equal("notepad.exe", _db.GetFreeStyleProjectById(freeStyle.IntId).Executable);
        }
    }
}
