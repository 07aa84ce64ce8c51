/*
 * Handles older releases, where installations are subkeys of a key named after Release and
 * versions are compared by Shipcode.
 */
using System.Collections.Generic;
using System.IO;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.Util;

namespace GARDENOR.Core.DApp.Creo
{
    internal class GTCreoOldStrategy : GTAbstractCreoStrategy
    {
        public override long ConvertToComparableVersion(string version)
        {
            try
            {
                // Scales the first character's code by 1000, except 'U', which counts 0, then adds
                // the numeric rest: "M070" gives 77 * 1000 + 70 = 77070. Null, empty or a
                // non-numeric rest returns 0.
                return (long)(version[0] == 'U' ? 0 : 1000 * version[0]) + int.Parse(version.Substring(1));
            }
            catch
            {
                return 0;
            }
        }

        public override long GetComparableVersion()
        {
            return ConvertToComparableVersion(Definition.Shipcode);
        }

        /// <summary>
        /// Unlike the newer strategy, a failure under any prefix is not caught here and leaves this
        /// method.
        /// </summary>
        public override IEnumerable<IGTAppDefinition> ReadRegistry()
        {
            List<IGTAppDefinition> list = new();
            foreach (var locPath in Loc)
            {
                var subKeyNames = locPath + Definition.Name + @"\" + Definition.Release;
                var enumerable1 = GTRegistryReaderUtil.GetSubKeyNames(GTRegistryReaderUtil.ReadLocalMachine(subKeyNames));
                ApplyRegistryValues(list, subKeyNames, enumerable1);
            }
            return list;
        }

        /// <summary>
        /// Same as the newer strategy, except that Release is left unchanged.
        /// </summary>
        public override void SetByPath(string path)
        {
            SetProperty(Definition, "CommonFilesLocation", Path.Combine(path, "Common Files"));
            SetProperty(Definition, "InstallDir", Path.Combine(path, Definition.AppId.GetApplicationTypeAttribute()));
            SetProperty(Definition, "InstallLocation", Path.Combine(path, Definition.AppId.GetApplicationTypeAttribute()));
            SetProperty(Definition, "DisplayName", "PTC " + Definition.AppId.GetStringAttribute());
        }
    }

}
