/*
 * Writes a plain-text log of configuration activity under the user's AppData folder. LogCreate
 * rotates the previous log and must run before any Logger call. Logger groups value lines under
 * banners for the source file and the layer. It remembers the last source and layer between calls,
 * so a banner is written only when either one changes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace cyrevo
{
    public static class GTLog
    {
        #region attributes
        private const string Log = "GTCU.log";
        private const string OldLog = "GTCU_old.log";
        /// <summary>
        /// Resolved once, when the class is first used, from the "appdata" environment variable
        /// through GTEnvVarReader.
        /// </summary>
        public static string LogPath { get; private set; } = Path.GetFullPath(
            Path.Combine(GTEnvVarReader.EnvVarRead("appdata"), @"GALRORA\GENIUS_TOOLS\GTCU\gtcu_log"));
        //is the Log path where the gtlog will be saved at.
        private static string Ebene { get; set; }
        private static string Quelle { get; set; }
        #endregion

        /// <summary>
        /// The old log must be deleted before the move, because File.Move fails when the
        /// destination already exists. Each step's failure is shown to the user, and the remaining
        /// steps still run.
        /// </summary>
        public static void LogCreate()
        {
            Directory.CreateDirectory(LogPath);
            // old Log exist in AppData?
            if (File.Exists(Path.Combine(LogPath, OldLog)))
            {
                // yes? then delete
                try
                {
                    File.Delete(Path.Combine(LogPath, OldLog));
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"ERROR: Could not delete GTCU_old.log{Environment.NewLine}{ex}");
                }
            }
            // GTLog in AppData exist?
            if (File.Exists(Path.Combine(LogPath, Log)))
            {
                // yes? then rename to GTCU_old.log
                try
                {
                    File.Move(Path.Combine(LogPath, Log), Path.Combine(LogPath, OldLog));
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"ERROR: Could not move former GTCU.log to GTCU_old.log{Environment.NewLine}{ex}");
                }
            }
            // GT_Config Log File creation in AppData with Time/Date
            try
            {
                // Starts the new log with the current date and time as its first line.
                File.AppendAllText(Path.Combine(LogPath, Log), DateTime.Now + Environment.NewLine);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"ERROR: Could not create GTCU.log{Environment.NewLine}{ex}");
            }
        }
        /// <summary>
        /// Item1 is the value, Item2 the source and Item3 the layer. Any "_notlast" marker is
        /// removed from the source before comparison.
        /// </summary>
        public static void Logger(string confName, Tuple<string, string, string> valuesource)
        {
            var abkFlag = string.Empty;
            var fileFlag = false;
            var errFlag = false;

            foreach (char inval in Path.GetInvalidPathChars()) //Invalid character list
            {
                if (valuesource.Item2.Replace("_notlast", "").Trim().Contains(inval))
                    errFlag = true;
            }
            // A source that is a valid path with an extension is shortened to its file name, e.g.
            // "C:\cfg\gt_main.cfg" becomes "gt_main.cfg". Sources such as "default" or
            // "%GT_CONF_DIR%" are kept whole.
            if (!errFlag && !string.IsNullOrEmpty(Path.GetExtension(valuesource.Item2.Replace("_notlast", "").Trim())))
                abkFlag = Path.GetFileName(valuesource.Item2.Replace("_notlast", "").Trim());
            else
                abkFlag = valuesource.Item2.Replace("_notlast", "").Trim(); //scrub _notlast

            // Quelle is updated for every new source, but a banner is written only for .cfg files,
            // "ConfEditor" or "<deleted>".
            if (Quelle != abkFlag)
            {
                Quelle = abkFlag;
                if (abkFlag.Contains(".cfg") || abkFlag == "ConfEditor" || abkFlag == "<deleted>")
                {
                    fileFlag = true;
                    string ch = string.Empty;
                    StringBuilder sp = new StringBuilder(ch);
                    File.AppendAllText(Path.Combine(LogPath, Log), "\r\n" + @"*** " + Quelle + @" ***" + "\r\n");
                    // The star line matches the heading width: "*** " and " ***" add 8 characters,
                    // so "gt_main.cfg" (11 characters) gets 19 stars.
                    for (int i = 0; i < Quelle.Count() + 8; i++)
                    {
                        sp.Append("*");
                    }
                    ch = sp.ToString();
                    File.AppendAllText(Path.Combine(LogPath, Log), ch + "\r\n\r\n");
                    // Clearing the layer forces a layer heading under each new file banner, even
                    // if the layer is unchanged.
                    Ebene = string.Empty;
                }
            }
            if (Ebene != valuesource.Item3)
            {
                Ebene = valuesource.Item3;
                // A blank separator line is added only when no file banner was just written, since
                // the banner already ends with an empty line.
                if (!fileFlag)
                    File.AppendAllText(Path.Combine(LogPath, Log), "\r\n");

                File.AppendAllText(Path.Combine(LogPath, Log), @" *** " + Ebene + @" ***" + "\r\n\r\n");
            }
            var writeString = confName + ": " + valuesource.Item1 + "\r\n";

            File.AppendAllText(Path.Combine(LogPath, Log), writeString);
        }
        public static void Logger(string logText)
        {
            File.AppendAllText(Path.Combine(LogPath, Log), logText + "\r\n");
        }
    }
}
