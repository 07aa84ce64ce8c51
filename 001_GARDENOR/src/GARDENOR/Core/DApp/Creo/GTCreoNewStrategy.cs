/*
 * Handles releases whose registry subkey names and product versions use a four-part dotted form,
 * and turns that form into one long so versions can be ordered.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.Extensions;
using Shared.Util;

namespace GARDENOR.Core.DApp.Creo
{
    internal class GTCreoNewStrategy : GTAbstractCreoStrategy
    {
        public override long ConvertToComparableVersion(string version)
        {
            var releaseParts = version.Split('.');

            if(releaseParts.Length != 4) 
                return 0;
            var comPar = (int.Parse(releaseParts[0]) * 100000000000000L) + (int.Parse(releaseParts[1]) * 100000000000L) + (int.Parse(releaseParts[2]) * 100000000L);

            var releaseMvo = releaseParts[3].Split('_');
            comPar += int.Parse(releaseMvo[0]) * 100000;
            return releaseMvo.Length == 2 ? comPar + int.Parse(releaseMvo[1]) : comPar;
        }

        public override long GetComparableVersion()
        {
            return ConvertToComparableVersion(Definition.Release);
        }

        /// <summary>
        /// Under each Loc prefix plus Definition.Name, keeps only subkeys whose names start with
        /// Release. A failure under one prefix, such as a missing key, is swallowed, so the other
        /// prefixes are still searched.
        /// </summary>
        public override IEnumerable<IGTAppDefinition> ReadRegistry()
        {
            List<IGTAppDefinition> list = new();

            IEnumerable<string> localKeyStrings = [];
            foreach (string regPath in Loc)
            {
                try
                {
                    var totalPath = regPath + Definition.Name;
                    var enu = GTRegistryReaderUtil.GetSubKeyNames(GTRegistryReaderUtil.ReadLocalMachine(totalPath));
                    localKeyStrings = enu?.Where(x => !x.IsEmpty() && x.StartsWith(Definition.Release))
                                         .ToArray();
                    localKeyStrings ??= [];
                    ApplyRegistryValues(list, totalPath, localKeyStrings);
                }
                catch
                {
                    // ignored
                }
            }
            return list;
        }

        /// <summary>
        /// Fills Definition from an installation root. The folders come from the app id's
        /// attributes, and Release comes from the product version of xtop.exe under Common Files;
        /// GetVersionInfo throws if that file is missing.
        /// </summary>
        public override void SetByPath(string path)
        {
            SetProperty(Definition, "CommonFilesLocation", Path.Combine(path, "Common Files"));
            SetProperty(Definition, "InstallDir", Path.Combine(path, Definition.AppId.GetApplicationTypeAttribute()));
            SetProperty(Definition, "InstallLocation", Path.Combine(path, Definition.AppId.GetApplicationTypeAttribute()));
            SetProperty(Definition, "DisplayName", "PTC " + Definition.AppId.GetStringAttribute());
            SetProperty(Definition, "Release", FileVersionInfo.GetVersionInfo(Path.Combine(path, "Common Files", "x86e_win64", "obj", "xtop.exe")).ProductVersion);
        }
    }
}
