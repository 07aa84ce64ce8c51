/*
 * Opens help by starting gtfc_help.exe from GTConfigHandler.LangPath with
 * "gtc_configurationutility.html" as its argument, and shows a message box if starting it fails
 * for any reason.
 */
using System;
using System.IO;
using System.Windows;

namespace cyrevo.Util
{
    public static class GTHelpUtil
    {
        private const string HelpFile = "gtfc_help.exe";

        public static void OpenHelp()
        {
            try
            {
                System.Diagnostics.Process.Start(Path.Combine(GTConfigHandler.LangPath, HelpFile), "gtc_configurationutility.html");
            }
            catch (Exception)
            {
                MessageBox.Show("ERROR: Help file does not exist at its designated position");
            }
        }
    }
}
