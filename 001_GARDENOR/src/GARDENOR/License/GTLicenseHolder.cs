/*
 * Tracks, per license feature, the processes started under that license and checks the license
 * back in once they are gone. The dictionary is keyed by GetFeature(); Add hooks an Exited handler
 * on each process and starts a background timer on each call, and both release paths, FreeLicense
 * and FreeLicenseAfterTime, work on the same lists. Check-in goes through
 * GTGlobals.LicenseManager.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using GARDENOR.Shared.DApp.Generic.App;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.Util;
using F23.StringSimilarity;
using Shared.AppStatus;
using GARDENOR.Shared.DB;
using Shared;
using Shared.DApp.Generic;
using Shared.DB.Enums;
using Shared.License;
using GalaSoft.MvvmLight.Messaging;
using System.Threading.Tasks;
using Shared.Util;

namespace GARDENOR.License
{
    internal class GTLicenseHolder : ConcurrentDictionary<string, List<Process>>
    {
        /// <summary>
        /// Hours; the configured auto-checkin value is raised to at least MinTimeCheckIn.
        /// </summary>
        private const double MinTimeCheckIn = 3;
        private const double MaxTimeCheckIn = 10;
        public bool CheckProcessHoldsLicense(IGTLicenseContext licContext) { return ContainsKey(licContext.GetFeature()); }

        internal void Add(IGTLicenseContext licenseContext, string server, Process process)
        {
            // The first process for a feature creates its list.
            if (!ContainsKey(licenseContext.GetFeature())) TryAdd(licenseContext.GetFeature(), new List<Process>());
            // Starts a new timer on every Add, even when the feature is already held.
            FreeLicenseAfterTime(licenseContext, server);
            // Without this the Exited event is never raised.
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) => FreeLicense(sender, licenseContext, server);
            this[licenseContext.GetFeature()].Add(process);
        }

        private void FreeLicense(object sender, IGTLicenseContext licenseContext, string server)
        {
            var process = (Process)sender;

            try
            {
                process.Dispose();
            }
            catch
            {
                // ignored
            }

            if (!ContainsKey(licenseContext.GetFeature())) return;

            // Checks in only when the exiting process is the last one listed, e.g. with two
            // processes the first exit just shrinks the list to one, and the second exit checks in
            // and then removes the key.
            if (this[licenseContext.GetFeature()].Count == 1) GTGlobals.LicenseManager.CheckInLicense(licenseContext, server);

            this[licenseContext.GetFeature()].Remove(process);
            if (this[licenseContext.GetFeature()].Count == 0) TryRemove(licenseContext.GetFeature(),out _);
        }

        private void FreeLicenseAfterTime(IGTLicenseContext licenseContext, string server)
        {
            Task.Run(async () =>
            {
                // No timer runs when the setting is null or 0 or the AutoCheckin status is absent.
                if (GTGlobals.SystemEnv.LicenseAutoCheckin == null || GTGlobals.SystemEnv.LicenseAutoCheckin == 0 ||
                  !GTGlobals.GardeNorStati.Contains(GTGardenorStatus.AutoCheckin)) return;

                // E.g. a setting of 1 becomes 3 hours, while a setting of 5 stays 5 hours.
                var autoCheckInTime = GTGlobals.SystemEnv.LicenseAutoCheckin < MinTimeCheckIn ? MinTimeCheckIn : GTGlobals.SystemEnv.LicenseAutoCheckin ?? MaxTimeCheckIn;
                await Task.Delay(TimeSpan.FromHours(autoCheckInTime));

                // After the delay the license is checked in regardless of running processes, then
                // every tracked process for the feature is disposed and dropped; ToList copies the
                // list so that removing entries during the loop is allowed.
                GTGlobals.LicenseManager.CheckInLicense(licenseContext, server);
                var key = licenseContext.GetFeature();
                if (!ContainsKey(key)) return;
                foreach (var process in this[licenseContext.GetFeature()].ToList())
                {
                    try
                    {
                        process.Dispose();
                    }
                    catch
                    {
                        // ignored
                    }

                    this[licenseContext.GetFeature()].Remove(process);
                }
                if (this[licenseContext.GetFeature()].Count == 0) TryRemove(licenseContext.GetFeature(), out _);
            });
        }
    }
}
