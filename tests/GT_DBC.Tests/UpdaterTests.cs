using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Messaging;
using GT_DBC;
using RENNELIO.Config;
using RENNELIO.Messages;
using Xunit;

namespace GT_DBC.Tests
{
    /// <summary>
    /// The update steps of the shipped catalogue and the settings file. Listing the databases and
    /// choosing the steps of a row (readDb, versioner, UpdateTables) take or sit in
    /// RENNELIO.UI.GTStartPage, a WPF page, and do not load under Mono.
    /// </summary>
    public class UpdaterTests
    {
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
        public void CatalogueSteps_BringAVersion10DatabaseTo12_AndAFailingStatementThrows()
        {
            string db = Path.Combine(Path.GetTempPath(), "dbc_" + Guid.NewGuid().ToString("N") + ".sqlite");
            try
            {
                GT_DBC_SQLiteReader.tableUpdater(db, "CREATE TABLE version (version TEXT, type TEXT); INSERT INTO version VALUES ('1.0', 'example_db')");
                var type = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db_update.xml")).Element("example_db");
                Assert.Equal("1.2", (string)type.Attribute("u_vers"));

                // Both steps, 1.1 and 1.2, are newer than the database.
                foreach (var sql in type.Elements().SelectMany(step => step.Elements()))
                    GT_DBC_SQLiteReader.tableUpdater(db, sql.Value);

                Assert.Equal("1.2", Scalar(db, "SELECT version FROM version"));
                Assert.Equal(1L, Scalar(db, "SELECT count(*) FROM pragma_table_info('notes') WHERE name = 'created'"));
                Assert.Throws<Exception>(() => GT_DBC_SQLiteReader.tableUpdater(db, "ALTER TABLE notes ADD COLUMN created TEXT"));
            }
            finally
            {
                File.Delete(db);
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
