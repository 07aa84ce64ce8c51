/*
 * Runs DataImporter.exe end to end in a fresh ImporterLayout and checks what it writes to its log.
 * The tests cover three things: main.cfg being read with library version 1.8 accepted, another
 * version stopping the import before any polling file is touched, and configuration layers
 * overriding in the order main.cfg, then a -p file, then a -c key and value. Each test builds and
 * disposes its own layout and database.
 */
using System.IO;
using Xunit;

namespace DataImporter.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_ReadsMainCfg_AcceptsVersion18_WritesLog()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateDb("CREATE TABLE version (version TEXT NOT NULL); INSERT INTO version VALUES ('1.8');");
                // The first line starts with ';', and the db_path key after it must still be read
                // and logged.
                l.WriteMainCfg("; test", "gtl_dataimporter_db_path=" + l.DbPath, "gtl_dataimporter_sleeptime_int=0");
                l.Run();
                string log = l.ReadLog();
                Assert.Contains("Key: gtl_dataimporter_db_path Value: " + l.DbPath, log);
                Assert.Contains("Library Version = 1.8", log);
            }
        }

        [Fact]
        public void Start_OtherVersion_StopsWithVersionError_ImportsNothing()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateDb("CREATE TABLE version (version TEXT NOT NULL); INSERT INTO version VALUES ('1.7');"
                    + "CREATE TABLE tblobjects (objID INTEGER PRIMARY KEY, name TEXT);");
                l.WriteMainCfg("gtl_dataimporter_db_path=" + l.DbPath, "gtl_dataimporter_sleeptime_int=0");
                File.WriteAllText(Path.Combine(l.Polling, "parts.csv"), "Name\nBolt.prt\n");
                l.Run();
                Assert.Contains("Library Version = 1.7", l.ReadLog());
                Assert.Contains("version other than 1.8. The whole data import process has been stopped", l.ReadLog());
                // Importing would move parts.csv out of polling into success or error, so its
                // staying there shows nothing was imported.
                Assert.True(File.Exists(Path.Combine(l.Polling, "parts.csv")));
            }
        }

        [Fact]
        public void Start_PFileThenCOption_OverrideMainCfg()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.WriteMainCfg(l.Cfg("gtl_dataimporter_change_parameter=main", "gtl_dataimporter_reverse_lookup_parameter=p:main", "gtl_dataimporter_rest_select=main"));
                string other = Path.Combine(l.Root, "other.cfg");
                // other.cfg overrides two of main.cfg's keys, and -c overrides one of those again,
                // so each key ends with a value from a different layer.
                File.WriteAllLines(other, new[] { "gtl_dataimporter_change_parameter=file", "gtl_dataimporter_reverse_lookup_parameter=p:file" });
                l.Run("-p", other, "-c", "gtl_dataimporter_reverse_lookup_parameter", "p:arg");
                // Keys are also logged as main.cfg is read, so only the part after this marker
                // shows the values in force.
                string final = l.ReadLog().Substring(l.ReadLog().IndexOf("####Final Configuration####"));
                Assert.Contains("Key: gtl_dataimporter_change_parameter Value: file", final);
                Assert.Contains("Key: gtl_dataimporter_reverse_lookup_parameter Value: p:arg", final);
                Assert.Contains("Key: gtl_dataimporter_rest_select Value: main", final);
            }
        }
    }
}
