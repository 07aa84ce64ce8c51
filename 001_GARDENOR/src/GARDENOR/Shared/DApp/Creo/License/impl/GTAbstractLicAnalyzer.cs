/*
 * Base for license status analyzers. Init stores the request data; Do runs the status executable
 * against one server, reads all its output and passes the text to the subclass's ProcessResult.
 * Application status messages flag a possible license timeout while the query runs, and the
 * callback given to Init is invoked with false when Do ends, whatever the outcome.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;
using Shared;

namespace GARDENOR.Shared.DApp.Creo.License.impl
{
    public abstract class GTAbstractLicAnalyzer : IGTLicAnalyzer
    {
        #region Logging before Class Constructor

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Empty, so it adds nothing to the list of queried features.
        /// </summary>
        public static readonly IReadOnlyList<string> OptionsList = new List<string>() { };

        #endregion

        private Action<bool> _callback;
        private string _pfPlStatusExe;
        private string _server;
        protected List<string> BaseLic;
        protected List<string> Features;
        protected Dictionary<string, string> LicTranslate;

        public GTAbstractPtcLicenseContext Context { get; set; }

        /// <summary>
        /// Does nothing when no names are requested or the executable does not exist.
        /// </summary>
        public void Do()
        {
            try
            {
                var features = new List<string>();
                features.AddRange(BaseLic);
                features.AddRange(Features);
                features.AddRange(GTAbstractLicAnalyzer.OptionsList);
                if (features.Count > 0 && File.Exists(_pfPlStatusExe))
                {
                    string result;
                    using (var p = new Process())
                    {
                        // LANG=C requests the C locale; the parsers look for fixed English text in
                        // the output.
                        p.StartInfo.EnvironmentVariables["LANG"] = "C";
                        // Points the tool at this one server or license file and blanks the
                        // resource-file variable for the child process.
                        p.StartInfo.EnvironmentVariables["PTC_D_LICENSE_FILE"] = _server;
                        p.StartInfo.EnvironmentVariables["PRO_LICENSE_RES"] = string.Empty;
                        p.StartInfo.FileName = _pfPlStatusExe;
                        p.StartInfo.Arguments = "-a -f";
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.Start();
                        // The timeout status is raised before the blocking read and removed after
                        // parsing, with a callback that reports false.
                        var addMessage = new GTAddAppStatus(global::Shared.AppStatus.GTAppStates.LicTimeout, null);
                        Messenger.Default.Send(addMessage);

                        var sOut = p.StandardOutput;
                        // ReadToEnd blocks until the tool closes its output, so the WaitForExit
                        // below covers a process still alive after that.
                        result = sOut.ReadToEnd();
                        ProcessResult(result);
                        var removeMessage = new GTRemoveAppStatus(global::Shared.AppStatus.GTAppStates.LicTimeout, ret => _callback(false));
                        Messenger.Default.Send(removeMessage);

                        // If the process does not exit in the configured time, the timeout status
                        // is raised again and the process is killed.
                        int timeout = GTGlobals.SystemEnv.TimeoutFlexserverInMilliseconds;
                        if (p.WaitForExit(timeout))
                            return;
                        Logger.Warn("License server timeout reached.");
                        var addMessage2 = new GTAddAppStatus(global::Shared.AppStatus.GTAppStates.LicTimeout, null);
                        Messenger.Default.Send(addMessage2);

                        p.Kill();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Debug(e);
            }
            finally
            {
                // Runs in every case, so the owner's busy flag is cleared even after an exception.
                _callback(false);
            }
        }

        public void Init(List<string> baseLic, List<string> features, string pfPlStatusExe, Dictionary<string, string> licTranslate, string server, GTAbstractPtcLicenseContext context, Action<bool> callback)
        {
            BaseLic = baseLic;
            Features = features;
            _pfPlStatusExe = pfPlStatusExe;
            LicTranslate = licTranslate;
            _server = server;
            Context = context;
            _callback = callback;
        }

        /// <summary>
        /// After a line containing "Redundant", takes the first word of each of the next three
        /// lines and joins them with ';'. Example: a marker line followed by "srvA 27000 up", "srvB
        /// 27000 up" and "srvC 27000 up" gives "srvA;srvB;srvC". With no marker the result is
        /// empty.
        /// </summary>
        protected static string GetTriadServers(IEnumerable<string> result)
        {
            int flag = -1;
            var triadServers = new StringBuilder();
            foreach (var s in result)
            {
                if (s.Contains("Redundant"))
                {
                    flag = 0;
                }
                else if (flag >= 0)
                {
                    triadServers.Append(s.Trim().Split(' ')[0].Trim()).Append(";");
                    flag++;
                    if (flag == 3)
                    {
                        break;
                    }
                }
            }

            return triadServers.ToString().TrimEnd(';');
        }

        protected GTAbstractLicAnalyzer()
        {
        }

        /// <summary>
        /// Implementations turn the raw tool output into entries of Context.
        /// </summary>
        protected abstract void ProcessResult(string output);
    }
}
