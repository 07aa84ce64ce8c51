using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight.Messaging;
using GT_DBC;
using RENNELIO.Config;
using RENNELIO.Messages;
using RENNELIO.UI;
using Xunit;

namespace GT_DBC.Tests
{
    /// <summary>
    /// Listing and updating the databases of a folder against a catalogue, both made here. The page
    /// lists through readDb, which reads the catalogue beside the entry assembly, and updates the
    /// ticked rows in UpdateTables. Its tablebuilder reads the folder from the Address text box and
    /// fills the grid, so it runs only inside WPF: the test lists the folder's files itself.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _folder = Path.Combine(Bin, "dbs");

        static UpdaterTests()
        {
            // The test host has no entry assembly: GT_DBC's own start sets it, and its WPF Main
            // stops at the first WPF call. The catalogue lies in <bin>\..\text.
            Assert.Throws<NotSupportedException>(() => AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(Bin, "GT_DBC.exe")));
            Directory.CreateDirectory(Path.Combine(Bin, "..", "text"));
            File.WriteAllText(Path.Combine(Bin, "..", "text", "db_update.xml"),
                "<root><example_db u_vers='1.2'>"
                + "<step no='1.1'><sql>CREATE TABLE notes (id INTEGER)</sql><sql>ALTER TABLE missing ADD x</sql><sql>UPDATE version SET version = '1.1'</sql></step>"
                + "<step no='1.2'><sql>ALTER TABLE notes ADD created TEXT</sql><sql>UPDATE version SET version = '1.2'</sql></step>"
                + "</example_db></root>");
        }

        public UpdaterTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "sub"));
            Database("old.sqlite", "CREATE TABLE version (version TEXT, type TEXT); INSERT INTO version VALUES ('1.0', 'example_db')");
            Database(Path.Combine("sub", "new.db"), "CREATE TABLE version (version TEXT, type TEXT); INSERT INTO version VALUES ('1.2', 'example_db')");
            Database("plain.sqlite", "CREATE TABLE notes (id INTEGER)");
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private void Database(string name, string sql)
        {
            using (var con = new SQLiteConnection("URI=file:" + Path.Combine(_folder, name)))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                    cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The rows as tablebuilder makes them: every *.sqlite and *.db below the folder, read by
        /// readDb; a row without a type is not listed.
        /// </summary>
        private List<GTStartPage.Tables> List() =>
            Directory.GetFiles(_folder, "*.sqlite", SearchOption.AllDirectories).Concat(Directory.GetFiles(_folder, "*.db", SearchOption.AllDirectories))
                .Select(x => GT_DBC_SQLiteReader.readDb(new GTStartPage.Tables { path = x, name = Path.GetFileName(x) }))
                .Where(x => !string.IsNullOrEmpty(x.typ)).OrderBy(x => x.name).ToList();

        [Fact]
        public void List_TwoDatabasesOfOneType_ShowTheirAndTheCataloguesVersion_OneWithoutVersionTableIsLeftOut()
        {
            Assert.Equal(new[] { ("new.db", "example_db", "1.2", "1.2"), ("old.sqlite", "example_db", "1.0", "1.2") },
                List().Select(x => (x.name, x.typ, x.currentVersion, x.newVersion)));
        }

        [Fact]
        public void UpdateTables_TickedRows_BringThe10DatabaseTo12ByBothSteps_SkipAFailingStatement_LeaveThe12One()
        {
            // The page is a WPF Page: its fields are set, then Page() stops the constructor. After
            // the updates UpdateTables lists again through the Address text box, which WPF makes.
            var page = FormatterServices.GetUninitializedObject(typeof(GTStartPage));
            Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(
                () => typeof(GTStartPage).GetConstructor(Type.EmptyTypes).Invoke(page, null)).InnerException);
            var rows = (ObservableCollection<GTStartPage.Tables>)typeof(GTStartPage).GetField("tableView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
            // Both ticked: the steps are chosen by the row's version.
            foreach (var row in List())
            {
                row.replace = row.IsEnabled = true;
                rows.Add(row);
            }

            Assert.IsType<NullReferenceException>(Assert.Throws<TargetInvocationException>(
                () => typeof(GTStartPage).GetMethod("UpdateTables", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, null)).InnerException);

            Assert.Equal(new[] { "1.2", "1.2" }, List().Select(x => x.currentVersion));
            Assert.Equal(1L, Scalar(Path.Combine(_folder, "old.sqlite"), "SELECT count(*) FROM pragma_table_info('notes') WHERE name = 'created'"));
            Assert.Equal(0L, Scalar(Path.Combine(_folder, "sub", "new.db"), "SELECT count(*) FROM sqlite_master WHERE name = 'notes'"));
        }

        private static object Scalar(string db, string sql)
        {
            using (var con = new SQLiteConnection("URI=file:" + db))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                    return cmd.ExecuteScalar();
            }
        }

        [Fact]
        public void LanguageAndTheme_SetThenShutdown_AreReadAtNextStart()
        {
            // Under Mono the roaming application data folder is XDG_CONFIG_HOME.
            string home = Path.Combine(Path.GetTempPath(), "gtdbc_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            try
            {
                var config = new GTConfig();
                config.Set("lang", "En");
                config.Set("theme", "LightTheme");

                Messenger.Default.Send(new GTPreShutdownMessage());

                Assert.True(File.Exists(Path.Combine(home, GTConfig.Galrora, GTConfig.GT, "GT_DBC", GTConfig.ConfigFile)));
                var next = new GTConfig();
                Assert.Equal("En", next.Get("lang"));
                Assert.Equal("LightTheme", next.Get("theme"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }
    }
}
