using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace GARDENORUpdater
{
    /// <summary>
    /// Puts the GARDENOR.exe that a sync brought as GARDENOR_Update.exe in place of GARDENOR.exe.
    /// GARDENOR starts this program from that folder and then ends itself (App.RestartThread). While
    /// GARDENOR.exe stays in use, for example by another user, GARDENOR_Update.exe is left where it
    /// is: the next start of GARDENOR reports the failed update and removes it.
    /// </summary>
    internal static class Program
    {
        private const string GardenorExe = "GARDENOR.exe";
        private const string GardenorUpdateExe = "GARDENOR_Update.exe";

        private static void Main()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var exe = Path.Combine(dir, GardenorExe);
            var update = Path.Combine(dir, GardenorUpdateExe);

            // Waits up to 30 seconds until no GARDENOR runs any more, the one that started this
            // program among them.
            for (var i = 0; i < 60 && Process.GetProcessesByName(Path.GetFileNameWithoutExtension(GardenorExe)).Length > 0; i++)
                Thread.Sleep(500);

            for (var i = 0; i < 10 && File.Exists(update); i++)
            {
                try
                {
                    File.Delete(exe);
                    File.Move(update, exe);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Thread.Sleep(1000);
                }
            }

            Process.Start(new ProcessStartInfo(exe, GetArguments(Environment.CommandLine)) { UseShellExecute = false });
        }

        /// <summary>
        /// The command line as given, without this program's own path: GARDENOR writes its
        /// arguments as -key="value".
        /// </summary>
        private static string GetArguments(string commandLine)
        {
            var line = commandLine.TrimStart();
            var end = line.StartsWith("\"") ? line.IndexOf('"', 1) + 1 : line.IndexOf(' ');
            return end <= 0 ? string.Empty : line.Substring(end).Trim();
        }
    }
}
