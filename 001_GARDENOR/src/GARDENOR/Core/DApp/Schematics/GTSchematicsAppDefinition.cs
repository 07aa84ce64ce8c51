/*
 * Describes one Creo Schematics installation from three registry values: install folder, release
 * and shipcode. Paths derive from the install folder, and the release and shipcode are returned as
 * they are. Two comparable numbers rank definitions: one from the release's first two parts, and
 * one from the shipcode with the full release as a fallback. Both range checks accept every bound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GARDENOR.Shared.DApp.Generic;
using Shared.DApp.Generic;
using Shared.DB.DTO;
using Shared.Util;

namespace GARDENOR.Core.DApp.Schematics
{
    internal class GTSchematicsAppDefinition : GTAbstractDefinition, IGTSchematicsDefinition
    {
        private const string ExeFile = "schematics.exe";

        public string InstallPath { get; set; }
        public string SchematicsRelease { get; set; }
        public string Shipcode { get; set; }

        public GTSchematicsAppDefinition()
        {
            AutoGroup = new GTProjectGroup("Schematics", 400, true, new GTGenericProjectCreator(), GTGroupType.Project);
            Name = "Schematics";
            SoftwareType = "Schematics";
        }

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return new List<IGTAppDefinition>(0);
        }

        public override long GetComparableRelease()
        {
            var values = GetRelease().Split('.');

            try
            {
                return int.Parse(values[0]) * 1000 + int.Parse(values[1]) * 100;
            }
            catch
            {
                return 0;
            }
        }

        public override long GetComparableVersion()
        {
            try
            {
                // A leading U counts as 0, and any other letter adds 1000 times its character
                // code. For example, "U040" gives 40 and "M040" gives 77*1000 + 40 = 77040. A
                // null, empty or non-numeric shipcode falls into the catch.
                return (Shipcode[0] == 'U' ? 0 : 1000 * Shipcode[0]) + int.Parse(Shipcode.Substring(1));
            }
            catch
            {
                var str = SchematicsRelease.Split('.');
                if (str.Length != 4) return 0;

                var num = int.Parse(str[0]) * 100000000000000L + int.Parse(str[1]) * 100000000000L + int.Parse(str[2]) * 100000000L;

                var strArray = str[3].Split('_');

                num = num + int.Parse(strArray[0]) * 100000;

                return strArray.Length == 2 ? num + int.Parse(strArray[1]) : num;
            }
        }

        public string GetExecFile()
        {
            return Path.Combine(InstallPath, @"bin", ExeFile);
        }

        public string GetExecutionDir()
        {
            return InstallPath;
        }

        public string GetInstallDir()
        {
            return InstallPath;
        }

        public string GetRelease()
        {
            return SchematicsRelease;
        }

        public string GetVersion()
        {
            return Shipcode;
        }

        public override bool IsHigherThan(string lowest)
        {
            return true;
        }

        public override bool IsLowerThan(string highest)
        {
            return true;
        }
    }
}
