using System.IO;
using System.Linq;
using Xunit;

namespace DataImporter.Tests
{
    /// <summary>Imports from the Windchill stand-in: login, WebAPI ZIP, saved search, REST query.</summary>
    public class WindchillTests
    {
        /// <summary>
        /// The path is relative because Run starts the exe with Bin as its working directory, so
        /// ../conf resolves to the layout's Conf folder.
        /// </summary>
        private const string RestXslt = "gtl_dataimporter_wc_rest_xslt=../conf/wc_rest.xslt";
        /// <summary>
        /// The saved search's results are the objects the tests place under Released/: in the saved
        /// search test only Valve is imported, not Pump.
        /// </summary>
        private const string SavedSearch = "gtl_dataimporter_wcSearch_name=Released";

        /// <summary>main.cfg lines for the stand-in at server, logged in as wcadmin, with the shipped XSLTs named by more.</summary>
        private static string[] Windchill(ImporterLayout l, string server, params string[] more) => l.Cfg(new[]
        {
            "gtl_dataimporter_wc_server=" + server, "gtl_dataimporter_wc_login_name=wcadmin", "gtl_dataimporter_wc_login_password=wcadmin",
            "gtl_dataimporter_rest_select=name,number", "gtl_dataimporter_rest_query_int=2",
        }.Concat(more).ToArray());

        /// <summary>
        /// The query ends in $top= so a batch size can follow it; Windchill sets rest_query_int=2,
        /// so five matching objects come back in batches of 2, 2 and 1, and the short last batch
        /// ends the paging.
        /// </summary>
        private static string RestQuery(string server) => "gtl_dataimporter_wc_rest_query=" + server + "/servlet/rest/objects?typeId=wt.part.WTPart&$top=";

        /// <summary>
        /// ORDER BY name uses SQLite's binary order, so "LastMonth.prt" sorts before "LastWeek.prt"
        /// and "TwoDaysAgo.prt" before "Yesterday.prt".
        /// </summary>
        private static string[] Names(ImporterLayout l) => l.Query("SELECT name FROM tblobjects ORDER BY name").ToArray();

        [Fact]
        public void WebApiZip_ImportsEveryObject()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.AddObject("Pump", "Pump.prt");
                l.AddObject("Released/Valve", "Valve.prt");
                // The ampersand checks that a character XML must escape arrives in the library
                // unchanged.
                l.AddObject("Seal", "Seal&Ring.prt");
                l.WriteMainCfg(Windchill(l, l.StartWindchill(), "gtl_dataimporter_wc_webapi_xslt=../conf/wc_webapi.xslt"));
                l.Run();
                Assert.Equal(new[] { "Pump.prt=N-Pump.prt", "Seal&Ring.prt=N-Seal&Ring.prt", "Valve.prt=N-Valve.prt" },
                    l.Query("SELECT o.name || '=' || p.value FROM tblobjects o JOIN tblparamvalues p ON p.objID = o.objID AND p.name = 'number' ORDER BY o.name"));
                // Moved strips the tick prefix, so the export's JSON and the XML made from it are
                // listed by plain name.
                Assert.Equal(new[] { "objects.json", "objects.xml" }, l.Moved("success"));

                // A user file that fails under the name the export takes goes to error; the export after it is still read.
                l.AddObject("Gasket", "Gasket.prt");
                // "<parts>" is never closed, so this user file cannot be parsed.
                File.WriteAllText(Path.Combine(l.Polling, "objects.xml"), "<parts>");
                l.Run();
                Assert.Contains("Gasket.prt", Names(l));
            }
        }

        [Fact]
        public void SavedSearch_ImportsItsResults_WithThumbnailFromVisualization()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.AddObject("Pump", "Pump.prt", thumbnail: true);
                l.AddObject("Released/Valve", "Valve.prt", thumbnail: true);
                l.WriteMainCfg(Windchill(l, l.StartWindchill(), RestXslt, SavedSearch));
                l.Run();
                // Only Valve is in the saved search; the image column holds the name with its dot
                // turned into an underscore.
                Assert.Equal(new[] { "Valve.prt N-Valve.prt Valve_prt.png" },
                    l.Query("SELECT o.name || ' ' || p.value || ' ' || o.image FROM tblobjects o JOIN tblparamvalues p ON p.objID = o.objID AND p.name = 'number'"));
                // The thumbnail must also exist in the img_w40 folder under Thumbs.
                Assert.True(File.Exists(Path.Combine(l.Thumbs, "img_w40", "Valve_prt.png")));
            }
        }

        [Fact]
        public void RestQuery_PagesByTop_ImportsObjectsOfTheLastDays()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.AddObject("A", "Today.prt");
                // daysAgo sets the file's last write time; with rest_query_days=3 the objects 0, 1
                // and 2 days old are imported, and those 7 and 30 days old are not.
                l.AddObject("B", "Yesterday.prt", 1);
                l.AddObject("C", "TwoDaysAgo.prt", 2);
                l.AddObject("D", "LastWeek.prt", 7);
                l.AddObject("E", "LastMonth.prt", 30);
                string server = l.StartWindchill();
                l.WriteMainCfg(Windchill(l, server, RestXslt, RestQuery(server), "gtl_dataimporter_rest_query_days=3"));
                l.Run();
                Assert.Equal(new[] { "Today.prt", "TwoDaysAgo.prt", "Yesterday.prt" }, Names(l));
                Assert.Equal(new[] { "_wcRest.json", "_wcRest.xml" }, l.Moved("success"));

                // Every item inside the window: the batches end when fewer come back than were asked for.
                l.Run("-c", "gtl_dataimporter_rest_query_days", "60");
                Assert.Equal(new[] { "LastMonth.prt", "LastWeek.prt", "Today.prt", "TwoDaysAgo.prt", "Yesterday.prt" }, Names(l));

                // A query whose $select leaves out the modify stamp: the missing dates are logged, not thrown.
                l.Run("-c", "gtl_dataimporter_wc_rest_query", server + "/servlet/rest/objects?$select=name,number&$top=");
                Assert.Contains("At least one date is missing!", l.ReadLog());
            }
        }

        [Fact]
        public void SavedSearchAndRestQuery_BothSetsArrive()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.AddObject("Pump", "Pump.prt");
                l.AddObject("Released/Valve", "Valve.prt");
                string server = l.StartWindchill();
                l.WriteMainCfg(Windchill(l, server, RestXslt, SavedSearch, RestQuery(server)));
                l.Run();
                Assert.Equal(new[] { "Pump.prt", "Valve.prt" }, Names(l));
                Assert.Equal(new[] { "_wcRest.json", "_wcRest.xml", "_wcSearch.json", "_wcSearch.xml" }, l.Moved("success"));
            }
        }

        [Fact]
        public void EncryptedLogin_IsDecryptedAndAccepted_WrongPasswordRefused()
        {
            using (var l = new ImporterLayout())
            {
                l.CreateLibrary();
                l.AddObject("Pump", "Pump.prt");
                string server = l.StartWindchill("engineer", "s3cret");
                l.WriteMainCfg(Windchill(l, server, RestXslt, RestQuery(server),
                    "gtl_dataimporter_wc_login_name_encrypted=" + LoginEncryptor.Encrypt("engineer", '-'),
                    "gtl_dataimporter_wc_login_password_encrypted=" + LoginEncryptor.Encrypt("s3cret", '!')));
                l.Run();
                Assert.Contains("Server is connectable", l.ReadLog());
                Assert.Equal(new[] { "Pump.prt" }, Names(l));

                l.AddObject("Valve", "Valve.prt");
                // Encrypt draws a new random salt and IV on each call, so its output differs every
                // time even for the same text.
                l.Run("-c", "gtl_dataimporter_wc_login_password_encrypted", LoginEncryptor.Encrypt("wrong", '!'));
                Assert.Contains("(401) Unauthorized", l.ReadLog());
                Assert.Contains("ERROR: Could not connect to server", l.ReadLog());
                // After the refused login, Valve is not imported and the library still holds only
                // Pump.
                Assert.Equal(new[] { "Pump.prt" }, Names(l));
            }
        }
    }
}
