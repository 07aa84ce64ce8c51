/*
 * Base definition for KeyShot-style apps whose paths and version are set through properties; it
 * finds no installations itself and turns release and version strings into comparable numbers.
 */
using GARDENOR.Core.DApp.KeyShot;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.Lics;
using Shared.DApp.Generic;
using Shared.Extensions;
using System.Collections.Generic;

namespace GARDENOR.Shared.DApp.KeyShot
{
    public abstract class GTGenericLuxeonAppDefinition : GTAbstractDefinition, IGTKeyShotDefinition
    {
        public string BinFolder { get; set; }

        public string BinName { get; set; }

        public string CurrentVersion { get; set; }

        public string LiveLinkMaxPort { get; set; }

        public string LiveLinkPort { get; set; }

        public string ResourceFolder { get; set; }

        public string Resources { get; set; }

        public override IEnumerable<IGTAppDefinition> FindAll()
        {
            return new List<IGTAppDefinition>(0);
        }

        public override long GetComparableRelease()
        {
            // For "10.2" this yields 10*1000 + 2*100 = 10200; parts after the second are ignored,
            // and a release without a dot or with non-numeric parts gives 0.
            var split = GetRelease().Split('.');
            try
            {
                return (int.Parse(split[0]) * 1000) + (int.Parse(split[1]) * 100L);
            }
            catch
            {
                return 0;
            }
        }

        public override string GetRelease()
        {
            return CurrentVersion;
        }

        public override long GetComparableVersion()
        {
            try
            {
                // A version that int.Parse rejects gives 0.
                return int.Parse(GetVersion());
            }
            catch
            {
                return 0;
            }
        }

        public string GetExecFile()
        {
            return BinName;
        }

        public string GetExecutionDir()
        {
            // Execution and install directory both resolve to BinFolder.
            return BinFolder;
        }

        public string GetInstallDir()
        {
            return BinFolder;
        }
    }
}
