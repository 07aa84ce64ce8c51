using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WindchillStandIn;

namespace DataImporter.Tests
{
    /// <summary>
    /// A temporary installation as a user lays it out: software/bin/DataImporter.exe,
    /// software/conf/main.cfg with the shipped conf files and the data folders beside them. Run starts
    /// the exe under Mono; StartWindchill serves Objects through the Windchill stand-in.
    /// </summary>
    internal sealed class ImporterLayout : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "di_" + Guid.NewGuid().ToString("N"));
        public string Bin => Path.Combine(Root, "software", "bin");
        public string Conf => Path.Combine(Root, "software", "conf");
        public string Data => Path.Combine(Root, "data");
        public string Log => Path.Combine(Data, "log", "log.txt");
        public string DbPath => Path.Combine(Root, "db", "library.db");
        public string Thumbs => Path.Combine(Root, "db", "thumbs");
        public string Polling => Path.Combine(Data, "polling");
        public string Objects => Path.Combine(Root, "objects");
        private WindchillServer windchill;

        /// <summary>A 64 x 32 PNG image, Base64.</summary>
        public const string Png64x32 = "iVBORw0KGgoAAAANSUhEUgAAAEAAAAAgCAIAAAAt/+nTAAAAN0lEQVR42u3PQQkAAAgEsEtiTiMayww+hcEKLNP1WgQEBAQEBAQEBAQEBAQEBAQEBAQEBAQErhYj5PCXpO4fAgAAAABJRU5ErkJggg==";

        public ImporterLayout()
        {
            Directory.CreateDirectory(Bin);
            Directory.CreateDirectory(Conf);
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            string from = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in new[] { "DataImporter.exe", "DataImporter.exe.config", "Newtonsoft.Json.dll", "System.Data.SQLite.dll", "libe_sqlite3.so" })
                File.Copy(Path.Combine(from, f), Path.Combine(Bin, f));
            foreach (string f in Directory.GetFiles(Path.Combine(from, "shipped", "conf")))
                File.Copy(f, Path.Combine(Conf, Path.GetFileName(f)));
            Directory.CreateDirectory(Polling);
            Directory.CreateDirectory(Objects);
        }

        /// <summary>Creates the library from the shipped schema.</summary>
        public void CreateLibrary() => CreateDb(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shipped", "library.sql")));

        /// <summary>main.cfg lines for a run without pauses into the library, with the shipped rule files.</summary>
        public string[] Cfg(params string[] more) => new[]
        {
            "gtl_dataimporter_db_path=" + DbPath, "gtl_dataimporter_sleeptime_int=0", "gtl_dataimporter_db_thumbnail_path=" + Thumbs,
            "gtl_dataimporter_csv_rule_file=" + Path.Combine(Conf, "csv_rule.txt"), "gtl_dataimporter_csv_header_bool=1",
            "gtl_dataimporter_csv_separator_char=;", "gtl_dataimporter_xml_rule_file=" + Path.Combine(Conf, "user_rule.xslt"),
        }.Concat(more).ToArray();

        /// <summary>Starts the Windchill stand-in on a free port, serving Objects; returns its address.</summary>
        public string StartWindchill(string user = "wcadmin", string password = "wcadmin")
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            windchill = new WindchillServer(port, Objects, user, password);
            windchill.Start();
            return "http://127.0.0.1:" + port + "/Windchill";
        }

        /// <summary>Writes an object file for the stand-in, changed the given number of days ago.</summary>
        public void AddObject(string relativePath, string name, double daysAgo = 0, bool thumbnail = false)
        {
            string file = Path.Combine(Objects, relativePath + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "{\"name\":\"" + name + "\",\"number\":\"N-" + name + "\",\"material\":\"Steel\"}");
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddDays(-daysAgo));
            if (thumbnail)
                File.WriteAllBytes(Path.ChangeExtension(file, ".png"), Convert.FromBase64String(Png64x32));
        }

        /// <summary>The first column of every row the query gives.</summary>
        public List<string> Query(string sql)
        {
            var rows = new List<string>();
            using (var con = new SQLiteConnection("URI=file:" + DbPath))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader[0].ToString());
            }
            return rows;
        }

        /// <summary>Names of the files in data/success or data/error, without their tick prefix.</summary>
        public string[] Moved(string folder) => Directory.GetFiles(Path.Combine(Data, folder)).Select(f => Path.GetFileName(f).Substring(Path.GetFileName(f).IndexOf('_') + 1)).OrderBy(n => n).ToArray();

        /// <summary>Creates the library database and runs the given SQL in it.</summary>
        public void CreateDb(string sql)
        {
            using (var con = new SQLiteConnection("URI=file:" + DbPath))
            {
                con.Open();
                using (var cmd = new SQLiteCommand(sql, con))
                    cmd.ExecuteNonQuery();
            }
        }

        public void WriteMainCfg(params string[] lines) => File.WriteAllLines(Path.Combine(Conf, "main.cfg"), lines);

        public int Run(params string[] args)
        {
            var psi = new ProcessStartInfo("mono", "DataImporter.exe " + string.Join(" ", args))
            {
                WorkingDirectory = Bin,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                p.StandardInput.Close();
                p.BeginOutputReadLine();
                if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException("DataImporter did not end"); }
                return p.ExitCode;
            }
        }

        public string ReadLog() => File.ReadAllText(Log);

        public void Dispose()
        {
            windchill?.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
