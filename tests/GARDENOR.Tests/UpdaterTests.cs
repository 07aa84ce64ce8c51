using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace GARDENOR.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// GARDENORUpdater.exe, started beside GARDENOR_Update.exe as App.RestartThread starts it,
        /// waits for the running GARDENOR, puts the update in place of GARDENOR.exe and starts it with
        /// its own arguments. The old GARDENOR is a copy of sleep under that name; the new one is a
        /// script that writes its arguments down.
        /// </summary>
        [Fact]
        public void Updater_WaitsForGardenor_PutsTheUpdateInPlace_StartsItWithItsArguments()
        {
            var dir = Path.Combine(Path.GetTempPath(), "gardenor-updater-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "old"));
            try
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GARDENORUpdater.exe"), Path.Combine(dir, "GARDENORUpdater.exe"));
                File.WriteAllText(Path.Combine(dir, "GARDENOR.exe"), "old version");
                File.WriteAllText(Path.Combine(dir, "GARDENOR_Update.exe"), "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/started.txt\"\n");
                Run("chmod", "+x GARDENOR_Update.exe", dir);
                File.Copy("/bin/sleep", Path.Combine(dir, "old", "GARDENOR"));
                Run("chmod", "+x old/GARDENOR", dir);
                var oldGardenor = Process.Start(Path.Combine(dir, "old", "GARDENOR"), "2");

                Run("mono", "GARDENORUpdater.exe -db=\"sut.db\" -gardenor:minimized=\"true\"", dir);

                Assert.True(oldGardenor.HasExited);
                Assert.False(File.Exists(Path.Combine(dir, "GARDENOR_Update.exe")));
                var started = Path.Combine(dir, "started.txt");
                for (var i = 0; i < 100 && !File.Exists(started); i++) Thread.Sleep(100);
                Assert.Equal("-db=sut.db -gardenor:minimized=true", File.ReadAllText(started).Trim());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void Run(string program, string arguments, string dir)
        {
            using (var p = Process.Start(new ProcessStartInfo(program, arguments) { WorkingDirectory = dir, UseShellExecute = false }))
                Assert.True(p.WaitForExit(60000));
        }
    }
}
