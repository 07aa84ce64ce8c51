/*
 * Each test builds its own ImporterLayout, drops one or more files into its polling folder, runs
 * the importer, and then checks two things: the rows it queries from tblobjects, tblparamvalues
 * and tbldimvalues, and the folder each file was moved to. The expected query results are fixed
 * lists, so object ids and ORDER BY clauses decide their order.
 */
using System.Drawing;
using System.IO;
using Xunit;

namespace DataImporter.Tests
{
    /// <summary>Files in the polling folder: CSV, user XML and unknown JSON.</summary>
    public class FileImportTests
    {
        /// <summary>
        /// The layout's rule file must know these column names: renaming one, as in
        /// Csv_ColumnTheRuleFileDoesNotKnow_MovesToError, makes the whole file fail.
        /// </summary>
        private const string Header = "Name;Material;Weight;Title EN;Thumb;Changed";

        [Fact]
        public void Csv_RowsLandInObjectsParametersDimensions_FileMovesToSuccess()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.WriteMainCfg(l.Cfg());
                File.WriteAllLines(Path.Combine(l.Polling, "parts.csv"), new[] { Header, "Bolt_M8.PRT;Steel;12.5;Hex bolt M8;;2024-05-01", "Washer.prt;Zinc;1.2;Washer;;" });
                l.Run();
                // The row says Bolt_M8.PRT but Bolt_M8.prt is expected, so the extension must come
                // out lowercased. The objIDs follow row order: 1, then 2.
                Assert.Equal(new[] { "1 Bolt_M8.prt Hex bolt M8", "2 Washer.prt Washer" }, l.Query("SELECT objID || ' ' || name || ' ' || title_en FROM tblobjects ORDER BY objID"));
                // Sorted by name, changed comes before material. Weight is not expected here but
                // in tbldimvalues.
                Assert.Equal(new[] { "changed=2024-05-01", "material=Steel" }, l.Query("SELECT name || '=' || value FROM tblparamvalues WHERE objID = 1 ORDER BY name"));
                Assert.Equal(new[] { "12.5" }, l.Query("SELECT value FROM tbldimvalues WHERE objID = 1 AND name = 'weight'"));
                Assert.Equal(new[] { "parts.csv" }, l.Moved("success"));
                // A successful run is expected to leave a .date file beside the database.
                Assert.True(File.Exists(l.DbPath + ".date"));

                // A success folder that cannot be made: the file is kept, in the error folder.
                File.WriteAllText(Path.Combine(l.Root, "blocked"), "");
                File.WriteAllLines(Path.Combine(l.Polling, "more.csv"), new[] { Header, "Nut.prt;Brass;2;Nut;;" });
                // This path leads through the plain file written above, so no success folder can
                // be created there.
                l.Run("-c", "gtl_dataimporter_success_dir", Path.Combine(l.Root, "blocked", "success"));
                Assert.Equal(new[] { "more.csv" }, l.Moved("error"));
            }
        }

        [Fact]
        public void Csv_ColumnTheRuleFileDoesNotKnow_MovesToError()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.WriteMainCfg(l.Cfg());
                File.WriteAllLines(Path.Combine(l.Polling, "parts.csv"), new[] { Header.Replace("Material", "Werkstoff"), "Bolt.prt;Steel;12.5;Bolt;;1" });
                l.Run();
                Assert.Equal(new[] { "parts.csv" }, l.Moved("error"));
                // One unknown column rejects the whole file, so not even the Bolt row may reach
                // tblobjects.
                Assert.Empty(l.Query("SELECT name FROM tblobjects"));
            }
        }

        [Fact]
        public void Csv_ReverseLookup_FindsObjectByParameter_UpdatesItsRow()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.CreateDb("INSERT INTO tblobjects (objID, name) VALUES (1, 'Bolt.prt'); INSERT INTO tblparamvalues VALUES (1, 'material', 'Steel');");
                File.WriteAllLines(Path.Combine(l.Conf, "csv_rule.txt"), new[] { "p:material=Material", "d:weight=Weight" });
                l.WriteMainCfg(l.Cfg("gtl_dataimporter_reverse_lookup_parameter=p:material"));
                // The CSV has no name column, so only the reverse lookup on p:material can tie the
                // row Steel;13.5 to the existing Bolt.prt.
                File.WriteAllLines(Path.Combine(l.Polling, "parts.csv"), new[] { "Material;Weight", "Steel;13.5" });
                // A record with a name of its own: the lookup finds Bolt.prt, adding the name fails.
                File.WriteAllText(Path.Combine(l.Polling, "parts.xml"), "<parts><part><name>Nut.prt</name><material>Steel</material><weight>4.1</weight></part></parts>");
                l.Run();
                // The join lists only objects that have a weight row. The expected result is two
                // objects: the existing Bolt.prt, updated in place with weight 13.5, and Nut.prt
                // as objID 2 with weight 4.1.
                Assert.Equal(new[] { "1 Bolt.prt 13.5", "2 Nut.prt 4.1" }, l.Query("SELECT o.objID || ' ' || o.name || ' ' || d.value FROM tblobjects o JOIN tbldimvalues d ON d.objID = o.objID ORDER BY o.objID"));
                Assert.Equal(new[] { "parts.csv", "parts.xml" }, l.Moved("success"));
            }
        }

        [Fact]
        public void Thumbnails_FromBase64_WrittenInThreeSizes_BrokenImageWritesNone()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.WriteMainCfg(l.Cfg());
                // Per the test's name, the Nut row's Thumb value must produce no thumbnail.
                File.WriteAllLines(Path.Combine(l.Polling, "parts.csv"), new[] { Header, "Bolt.prt;Steel;1;Bolt;" + ImporterLayout.Png64x32 + ";1", "Nut.prt;Steel;1;Nut;QUJDRA==;1" });
                l.Run();
                // The image name is the object name with the dot turned into an underscore, plus
                // .png: Bolt.prt gives Bolt_prt.png. The Nut row keeps a null image.
                Assert.Equal(new[] { "Bolt_prt.png", "" }, l.Query("SELECT ifnull(image, '') FROM tblobjects ORDER BY objID"));
                // Both width folders scale the 64x32 source while keeping its 2:1 ratio, so 40
                // gives 40x20 and 100 gives 100x50. The img folder keeps the source size.
                foreach (var size in new[] { ("img_w40", 40, 20), ("img_w100", 100, 50), ("img", 64, 32) })
                {
                    // Each size folder must hold exactly one file, so the failed Nut image may
                    // leave nothing behind.
                    Assert.Equal(new[] { Path.Combine(l.Thumbs, size.Item1, "Bolt_prt.png") }, Directory.GetFiles(Path.Combine(l.Thumbs, size.Item1)));
                    // Image.FromFile keeps the file open until the image is disposed, which the
                    // using block does before the layout is cleaned up.
                    using (var image = Image.FromFile(Path.Combine(l.Thumbs, size.Item1, "Bolt_prt.png")))
                        Assert.Equal((size.Item2, size.Item3), (image.Width, image.Height));
                }
            }
        }

        [Fact]
        public void UserXml_ThroughRuleFile_ImportsParts()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.WriteMainCfg(l.Cfg());
                // The two title elements, told apart by their lang attribute, are expected in
                // title_en and title_de.
                File.WriteAllText(Path.Combine(l.Polling, "parts.xml"), "<parts><part><name>Nut.prt</name><material>Brass</material><weight>4.1</weight>"
                    + "<title lang=\"en\">Nut</title><title lang=\"de\">Mutter</title></part></parts>");
                l.Run();
                Assert.Equal(new[] { "Nut.prt Nut Mutter" }, l.Query("SELECT name || ' ' || title_en || ' ' || title_de FROM tblobjects"));
                Assert.Equal(new[] { "Brass" }, l.Query("SELECT value FROM tblparamvalues WHERE name = 'material'"));
                Assert.Equal(new[] { "4.1" }, l.Query("SELECT value FROM tbldimvalues WHERE name = 'weight'"));
                Assert.Equal(new[] { "parts.xml" }, l.Moved("success"));
            }
        }

        [Fact]
        public void UnknownJson_MovesToError()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.WriteMainCfg(l.Cfg());
                File.WriteAllText(Path.Combine(l.Polling, "parts.json"), "{\"name\":\"Bolt.prt\"}");
                l.Run();
                Assert.Equal(new[] { "parts.json" }, l.Moved("error"));
                // The log must contain this exact text, case included, naming the rejected file.
                Assert.Contains("ERROR: Unknown JSON-File parts.json", l.ReadLog());
            }
        }
    }
}
