using System;
using Shared.License;
using Shared.AppStatus;

namespace GARDENOR.Shared.DApp.Generic.ConfigTasks
{
    /// <summary>
    /// Describes how a plugin is started: licence context, batch file, process name to track, and
    /// the splash-screen wait.
    /// </summary>
    public class GTStartBehavior<Lc> where Lc : GTAbstractLicenseContext
    {
        private readonly Action<string> _sendProgressMessage;

        /// <summary>
        /// The file that is actually started. It is deleted after the start when deletion is
        /// requested, except in Debug mode.
        /// </summary>
        internal readonly string StartBatchFile;

        /// <summary>
        /// Path to root dir of the Plugin
        /// </summary>
        internal readonly string WorkingDir;

        /// <summary>
        /// Behavior for how the Plugin starts. Do not overwrite this class
        /// </summary>
        /// <param name="pid">Windows Task Id</param>
        /// <param name="licenseContext"></param>
        /// <param name="workingDir">The working directory for this plugin</param>
        /// <param name="startBatchFile"></param>
        /// <param name="processName"></param>
        /// <param name="foundStatus"></param>
        /// <param name="progressMessage"> A message to be sent via progress message</param>
        /// <param name="sendProgressMessage"> A Method to invoke the progress message </param>
        /// <param name="waitForSplashScreen">should the plugin wait a given time for a splashscreen </param>
        /// <param name="timeout"> Timeout for waiting for plugin</param>
        /// <param name="screenCount">Number of expected screens for the splashscreen</param>
        public GTStartBehavior(long pid, Lc licenseContext, string workingDir, string startBatchFile,
            string processName, GTAppStates foundStatus, string progressMessage,
            Action<string> sendProgressMessage, bool waitForSplashScreen = false, int timeout = 50000,
            int screenCount = 1) : this(licenseContext, workingDir, startBatchFile)
        {
            Pid = pid;
            ProcessName = processName;
            FoundStatus = foundStatus;
            ProgressMessage = progressMessage;
            _sendProgressMessage = sendProgressMessage;
            WaitForSplashScreen = waitForSplashScreen;
            // Timeout is in milliseconds. The process search polls Timeout/200 times and the
            // splash wait Timeout/100 times, so the default of 50000 gives 250 and 500 polls.
            Timeout = timeout;
            // The splash wait ends once the window count exceeds this value.
            ScreenCount = screenCount;
        }

        /// <summary>
        /// simplified behavior
        /// </summary>
        /// <param name="licenseContext"></param>
        /// <param name="workingDir"></param>
        /// <param name="startBatchFile"></param>
        public GTStartBehavior(Lc licenseContext, string workingDir, string startBatchFile)
        {
            LicenseContext = licenseContext;
            WorkingDir = workingDir;
            StartBatchFile = startBatchFile;
        }

        //The found status
        internal GTAppStates FoundStatus { get; }

        //Used license context
        internal Lc LicenseContext { get; }

        // WindowsTask Pid
        public long Pid { get; set; }

        //The processname to look at
        internal string ProcessName { get; }

        internal string ProgressMessage { get; }

        //number of expected screens in the splashscreen
        internal int ScreenCount { get; }

        //Wait for n mills
        internal int Timeout { get; }

        //should the plugin wait a given time for a splashscreen 
        internal bool WaitForSplashScreen { get; }

        public void SendProgressMessage(string msg)
        {
            // A missing callback makes progress messages a no-op.
            _sendProgressMessage?.Invoke(msg);
        }
    }
}
