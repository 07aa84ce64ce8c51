using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using GT_DBC;
using RENNELIO;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.UI;
using Xunit;

namespace GT_DBC.Tests
{
    /// <summary>
    /// Listing and updating the databases of a folder against a catalogue, both made here, through
    /// the page's own code. The page is a WPF Page: its fields are set, then Page() stops its
    /// constructor. Its tablebuilder first reads the folder from the Address text box, a WPF
    /// control, so under Mono the listing runs the page's GetFiles and readDb, which tablebuilder
    /// calls on each file; which rows it ticks and shows stays in WPF. The update runs the page's
    /// UpdateTables on the ticked rows.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _folder = Path.Combine(Bin, "dbs");
        private readonly GTStartPage _page = (GTStartPage)FormatterServices.GetUninitializedObject(typeof(GTStartPage));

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
                + "</example_db><example_db_lib u_vers='2.0'><step no='2.0'><sql>UPDATE version SET version = '2.0'</sql></step></example_db_lib></root>");
        }

        public UpdaterTests()
        {
            Assert.IsType<NotSupportedException>(Assert.Throws<TargetInvocationException>(
                () => typeof(GTStartPage).GetConstructor(Type.EmptyTypes).Invoke(_page, null)).InnerException);
            Directory.CreateDirectory(Path.Combine(_folder, "sub"));
            Directory.CreateDirectory(Path.Combine(_folder, "backup$"));
            Database("old.sqlite", "CREATE TABLE version (version TEXT, type TEXT); INSERT INTO version VALUES ('1.0', 'example_db')");
            Database(Path.Combine("sub", "new.db"), "CREATE TABLE version (version TEXT, type TEXT); INSERT INTO version VALUES ('1.2', 'example_db')");
            Database("plain.sqlite", "CREATE TABLE notes (id INTEGER)");
            Database(Path.Combine("backup$", "copy.db"), "CREATE TABLE version (version TEXT, type TEXT); INSERT INTO version VALUES ('1.0', 'example_db')");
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

        private object Call(string method, params object[] args) =>
            typeof(GTStartPage).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_page, args);

        /// <summary>
        /// What tablebuilder reads below the folder: the page's GetFiles gathers the *.sqlite, then
        /// the *.db files, and readDb reads each.
        /// </summary>
        private List<GTStartPage.Tables> List()
        {
            var all = new List<string>();
            Call("GetFiles", all, _folder, "*.sqlite");
            Call("GetFiles", all, _folder, "*.db");
            return all.Select(x => GT_DBC_SQLiteReader.readDb(new GTStartPage.Tables { path = x, name = Path.GetFileName(x) })).OrderBy(x => x.name).ToList();
        }

        [Fact]
        public void List_TwoDatabasesOfOneType_ShowTheirAndTheCataloguesVersion_OneWithoutVersionTableHasNoType_DollarFolderSkipped()
        {
            Assert.Equal(new[] { ("new.db", "example_db", "1.2", "1.2"), ("old.sqlite", "example_db", "1.0", "1.2"), ("plain.sqlite", "", "", null) },
                List().Select(x => (x.name, x.typ, x.currentVersion, x.newVersion)));
        }

        [Fact]
        public void UpdateTables_TickedRows_BringThe10DatabaseTo12ByItsTypesSteps_SkipAFailingStatement_LeaveThe12One()
        {
            // Every row ticked, as the user does in the grid: the steps are those of the row's
            // type newer than its version; a row without a version is passed over.
            var rows = (ObservableCollection<GTStartPage.Tables>)typeof(GTStartPage).GetField("tableView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_page);
            foreach (var row in List())
            {
                row.replace = row.IsEnabled = true;
                rows.Add(row);
            }

            // After the updates UpdateTables lists again through the Address text box, which WPF makes.
            Assert.IsType<NullReferenceException>(Assert.Throws<TargetInvocationException>(() => Call("UpdateTables")).InnerException);

            Assert.Equal(new[] { "1.2", "1.2", "" }, List().Select(x => x.currentVersion));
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
        public void Language_OfTheFirstStart_IsSavedAtShutdown_AndKeptAtTheNextStart()
        {
            // Under Mono the roaming application data folder is XDG_CONFIG_HOME.
            string home = Path.Combine(Path.GetTempPath(), "gtdbc_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            var config = typeof(GTGlobals).GetField("_config", BindingFlags.Static | BindingFlags.NonPublic);
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // App.OnStartup: SetDefaultLanguage keeps the culture's language in the settings,
                // then loads its dictionary through WPF.
                config.SetValue(null, null);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                Assert.Throws<NotSupportedException>(() => GTLangUtil.SetDefaultLanguage());
                // As App.CloseApplication before the process ends.
                Messenger.Default.Send(new GTPreShutdownMessage());

                config.SetValue(null, null);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                Assert.Equal("en-US", GTLangUtil.GetCurrentCultureName());
            }
            finally
            {
                config.SetValue(null, null);
                Thread.CurrentThread.CurrentUICulture = culture;
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                if (Directory.Exists(home))
                    Directory.Delete(home, true);
            }
        }
    }
}
