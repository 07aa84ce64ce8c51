using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;

namespace DataImporter.Tests
{
    /// <summary>
    /// A temporary installation as a user lays it out: software/bin/DataImporter.exe,
    /// software/conf/main.cfg and the data folders beside them. Run starts the exe under Mono.
    /// </summary>
    internal sealed class ImporterLayout : IDisposable
    {
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "di_" + Guid.NewGuid().ToString("N"));
        public string Bin => Path.Combine(Root, "software", "bin");
        public string Conf => Path.Combine(Root, "software", "conf");
        public string Data => Path.Combine(Root, "data");
        public string Log => Path.Combine(Data, "log", "log.txt");
        public string DbPath => Path.Combine(Root, "db", "library.db");

        public ImporterLayout()
        {
            Directory.CreateDirectory(Bin);
            Directory.CreateDirectory(Conf);
            Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
            string from = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string f in new[] { "DataImporter.exe", "DataImporter.exe.config", "Newtonsoft.Json.dll", "System.Data.SQLite.dll", "libe_sqlite3.so" })
                File.Copy(Path.Combine(from, f), Path.Combine(Bin, f));
        }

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
                p.StandardOutput.ReadToEnd();
                if (!p.WaitForExit(120000)) { p.Kill(); throw new TimeoutException("DataImporter did not end"); }
                return p.ExitCode;
            }
        }

        public string ReadLog() => File.ReadAllText(Log);

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
