/*
 * Describes one GeomagicDesignX installation from a version string and an install path. It derives
 * comparable release and version numbers from that string and builds the executable path from the
 * install path. FindAll finds nothing, and both range checks accept any bound.
 */
using GARDENOR.Shared.DApp.Generic;
using Shared.DApp.Generic;
using GARDENOR.Shared.DApp.Generic.UI.Admin;
using Shared.DB.DTO;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace GARDENOR.Core.DApp.GeomagicDesignX
{
    internal class GTGeomagicDesignXAppDefinition : GTAbstractDefinition, IGTGeomagicDesignXDefinition
    {
        private const string ExeFile = @"GeomagicDesignX.exe";

        public string GeomagicDesignXVersion { get; set; }
        public string InstallPath { get; set; }

        public GTGeomagicDesignXAppDefinition()
        {
            AutoGroup = new GTProjectGroup("GeomagicDesignX", 800, true, new GTGenericProjectCreator(), GTGroupType.Project);
            Name = "GeomagicDesignX";
            SoftwareType = "GeomagicDesignX";
        }

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return new List<IGTAppDefinition>(0);
        }

        /// <summary>
        /// Release "1.2" gives 1 * 1000 + 2 * 100 = 1200, and a one-part or non-numeric release
        /// gives 0. A null or too-short version string throws from GetRelease, which runs outside
        /// the try.
        /// </summary>
        public override long GetComparableRelease()
        {
            string r = GetRelease();
            string[] v = r.Split(new char[] { '.' });

            try
            {
                int major = Int32.Parse(v[0]);
                int minor = Int32.Parse(v[1]);

                return major * 1000 + (minor * 100);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// GetVersion runs inside the try, so any failure, including a string too short to cut,
        /// yields 0. Version "345" yields 345.
        /// </summary>
        public override long GetComparableVersion()
        {
            try
            {
                return Int64.Parse(GetVersion());
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Assumes the release fills the first three characters and the version starts after one
        /// separator character. For example, "1.2.345" gives release "1.2" and version "345".
        /// </summary>
        public string GetRelease()
        {
            return GeomagicDesignXVersion.Substring(0, 3);
        }

        public string GetVersion()
        {
            return GeomagicDesignXVersion.Substring(4);
        }

        public override bool IsHigherThan(string lowest)
        {
            return true;
        }

        public override bool IsLowerThan(string highest)
        {
            return true;
        }

        public string GetExecFile()
        {
            return Path.Combine(InstallPath, ExeFile);
        }

        public string GetExecutionDir()
        {
            return InstallPath;
        }

        public string GetInstallDir()
        {
            return InstallPath;
        }
    }
}
