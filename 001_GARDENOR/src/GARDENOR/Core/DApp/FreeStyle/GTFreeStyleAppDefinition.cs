/*
 * Describes a free-style application through a working directory and an executable taken from the
 * project record, and places it in the Apps project group. It has no release or version: the
 * comparable values are 0 and the strings are empty. Both range checks return true, so any version
 * bound accepts it, and FindAll returns no definitions.
 */
using System.Collections.Generic;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DApp.FreeStyle;
using Shared.DB.DTO;
using Shared.DApp.Generic;

namespace GARDENOR.Core.DApp.FreeStyle
{
    public class GTFreeStyleAppDefinition : GTAbstractDefinition
    {
        private readonly string _executable;
        private readonly string _executionDir;

        public string InstallDir { get; set; }
        
        /// <summary>
        /// Every instance, including those made by the two-argument constructor, joins the same
        /// Apps auto group and software type.
        /// </summary>
        public GTFreeStyleAppDefinition()
        {
            AutoGroup = new GTProjectGroup("Apps", 150, true, new GTFreeStyleProjectCreator(), GTGroupType.Project);
            Name = "Apps";
            SoftwareType = "Apps";
        }
        
        public GTFreeStyleAppDefinition(string workingDir, string executable) : this()
        {
            _executionDir = workingDir;
            _executable = executable;
        }

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return new List<IGTAppDefinition>(0);
        }

        public override long GetComparableRelease()
        {
            return 0;
        }

        public override long GetComparableVersion()
        {
            return 0;
        }

        public string GetRelease()
        {
            return string.Empty;
        }

        public string GetVersion()
        {
            return string.Empty;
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
            return _executable;
        }

        public string GetExecutionDir()
        {
            return _executionDir;
        }
    }
}
