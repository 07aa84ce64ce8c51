/*
 * Describes one MathCad installation by its install folder alone. Release and version are both
 * taken from the folder name, and the paths are built from it. The comparable numbers used to rank
 * definitions are computed from the release, and both range checks accept every bound.
 */
using System.Collections.Generic;
using System.IO;
using GARDENOR.Shared.DApp.Generic;
using Shared.DApp.Generic;
using Shared.DB.DTO;

namespace GARDENOR.Core.DApp.MathCad
{
    internal class GTMathCadAppDefinition : GTAbstractDefinition, IGTMathCadDefinition
    {
        private const string ExeFile = "MathcadPrime.exe";

        public string InstallPath { get; set; }

        public GTMathCadAppDefinition()
        {
            AutoGroup = new GTProjectGroup("MathCad", 200, true, new GTGenericProjectCreator(), GTGroupType.Project);
            Name = "MathCad";
            SoftwareType = "MathCad";
        }

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return new List<IGTAppDefinition>(0);
        }

        public override long GetComparableRelease()
        {
            // Split runs outside the try, so a null InstallPath throws here; GetComparableVersion
            // catches that and returns 0.
            var values = GetRelease().Split('.');

            try
            {
                // A release of "2.5" gives 2*1000 + 5*100 = 2500. A release with one part, or with
                // a part that is not a number, lands in the catch and gives 0.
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
                return GetComparableRelease();
            }
            catch
            {
                return 0;
            }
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

        public string GetRelease()
        {
            // Trim drops trailing backslashes so that GetFileName returns the last folder name,
            // and removing the "Mathcad Prime " prefix leaves the release text.
            return Path.GetFileName(InstallPath.Trim('\\')).Replace("Mathcad Prime ", "");
        }

        public string GetVersion()
        {
            return Path.GetFileName(InstallPath.Trim('\\')).Replace("Mathcad Prime ", "");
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
