/*
 * Runs license requests one at a time per instance using a polled busy flag, loads the
 * feature-name translation table from a license resource file, clears old results and runs an
 * analyzer that refills this dictionary. The analyzer's callback clears the flag and marks the
 * server up when any entries exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Shared;

namespace GARDENOR.Shared.DApp.Creo.License.impl
{
    [Serializable]
    public class GTPtcLicenseContext : GTAbstractPtcLicenseContext
    {
        /// <summary>
        /// Polling interval in milliseconds while waiting for a running request.
        /// </summary>
        private const int ThreadSleep = 100;
        /// <summary>
        /// Maps feature names to display names; stays null until a resource file has been read.
        /// </summary>
        private Dictionary<string, string> _licTranslate;
        private bool _requestRunning;

        public GTPtcLicenseContext(IGTLicAnalyzerFactory factory) : base(factory)
        {
            RequestTime = DateTime.Now;
        }

        // The special constructor is used to deserialize values. 
        protected GTPtcLicenseContext(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void DoRequests(IEnumerable<string> baseLics, IEnumerable<string> features, string pfPlStatusExe,
            GTPtcLicServer server, string licResFile, int timeout)
        {
            var c = 0;
            // Waits at most about timeout milliseconds, e.g. 5000 gives 50 polls of 100 ms, then
            // goes on even if the flag is still set.
            while (_requestRunning && c < timeout/ThreadSleep)
            {
                Thread.Sleep(ThreadSleep);
                c++;
            }

            _requestRunning = true;
            ReadLicenseResFile(licResFile);
            var baseLic = new List<string>(baseLics);
            var f = new List<string>(features);
            // Clears the server's own context, normally this instance, so entries from an earlier
            // request do not remain.
            server.Requester.Clear();
            var analyzer = Factory.CreateNewAnalyzer(baseLic, f, pfPlStatusExe, _licTranslate, server.Name, this,
                ret =>
                {
                    _requestRunning = ret;
                    server.Up = server.Requester.Count > 0;
                });
            // Runs synchronously; the callback fires from the analyzer's finally block.
            analyzer.Do();
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            Logger.Debug("Was serialized");
        }

        private void ReadLicenseResFile(string licResFile)
        {
            // A loaded table is kept for later calls; a missing file leaves it null, so a later
            // call tries again.
            if (!File.Exists(licResFile) || _licTranslate != null) return;
            _licTranslate = new Dictionary<string, string>();
            var content = File.ReadAllLines(licResFile);
            for (var i = 0; i < content.Length; i++)
            {
                var line = content[i];
                if (line.Trim().StartsWith("FEATURE", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // The name is the FEATURE line from its ninth character on, and the
                        // translation is the following line from its fourteenth character on.
                        // Lines too short for these cuts, or a FEATURE line at the end of the
                        // file, are skipped by the catch.
                        var licNameResS = line.Substring(8).Trim();
                        i++;
                        line = content[i].Substring(13).Trim();
                        _licTranslate[licNameResS] = line;
                    }
                    catch
                    {
                        // ignored
                    }
                }
            }
        }
    }
}
