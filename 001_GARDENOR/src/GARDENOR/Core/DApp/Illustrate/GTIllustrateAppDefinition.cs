/*
 * Describes one Illustrate installation from a version string, an install path and an executable
 * name. It derives an adjusted release and a version tail from the string and turns both into
 * comparable numbers. FindAll finds nothing, and both range checks accept any bound.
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

namespace GARDENOR.Core.DApp.Illustrate
{
    internal class GTIllustrateAppDefinition : GTAbstractDefinition, IGTIllustrateDefinition
    {
        public string Executable { get; set; }
        public string IllustrateVersion { get; set; }
        public string InstallPath { get; set; }

        public GTIllustrateAppDefinition()
        {
            AutoGroup = new GTProjectGroup("Illustrate", 300, true, new GTGenericProjectCreator(), GTGroupType.Project);
            Name = "Illustrate";
            SoftwareType = "Illustrate";
        }

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return new List<IGTAppDefinition>(0);
        }

        /// <summary>
        /// Release "4.0" gives 4 * 1000 + 0 * 100 = 4000, and a one-part or non-numeric release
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
        /// Uses the same formula on the version tail, so "2.5" gives 2500. GetVersion also runs
        /// outside the try, so a string too short to cut throws instead of returning 0.
        /// </summary>
        public override long GetComparableVersion()
        {
            string r = GetVersion();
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

        public string GetRelease()
        {
            string release = IllustrateVersion.Substring(0, 4);
            string[] r = release.Split(new char[] { '.' });

            return r.Length == 2 ? GetCorrectedVersion(r) : release;
        }

        public string GetVersion()
        {
            return IllustrateVersion.Substring(5);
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
            // The executable sits in a bin folder under the install path, under the name held in
            // Executable.
            return Path.Combine(InstallPath, "bin", Executable);
        }

        public string GetExecutionDir()
        {
            return InstallPath;
        }

        public string GetInstallDir()
        {
            return InstallPath;
        }

        private static string GetCorrectedVersion(IReadOnlyList<string> vParts)
        {
            try
            {
                // Subtracts 7 from the major part. If that part does not parse, both parts are
                // rejoined unchanged.
                return $"{Int32.Parse(vParts[0]) - 7}.{vParts[1]}";
            }
            catch
            {
                return vParts[0] + "." + vParts[1];
            }
        }
    }
}
