/*
 * Looks up drafting installs in the local-machine registry under a native key and a WOW6432Node
 * key, each ending in RegVersion. For each key found, it builds a new definition of the same
 * runtime type as Definition and keeps it only if its executable exists. SetDefinition must
 * therefore run before ReadRegistry. The remaining methods derive the directories, release and
 * version from Definition, and turn version strings into longs that sort in release order.
 */
using Microsoft.Win32;
using Shared.DApp.Generic;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GARDENOR.Core.DApp.CoCreate
{
    public class GTDraftingStrategy : GTAbstractCoCreateStrategy<GTAbstractDraftingAppDefinition>
                                      
    {
        /// <summary>
        /// The loop does not stop after a hit, so an install registered under both prefixes adds
        /// two entries.
        /// </summary>
        private readonly string[] _loc = {
                                             @"SOFTWARE\CoCreate\Drafting\",
                                             @"SOFTWARE\WOW6432Node\CoCreate\Drafting\"
                                         };

        public GTDraftingStrategy(string regVersion) 
            : base(regVersion)
        {}

        protected override void CreateDefinition(List<IGTAppDefinition> list)
        {
            foreach (var pref in _loc)
            {
                try
                {
                    var baseKey   = pref + RegVersion;
                    var key       = GTRegistryReaderUtil.ReadLocalMachine(baseKey);
                    // If the first prefix has no key, the WOW6432Node
                    // prefix is tried next.
                    if (key == null)
                        continue;
                    // Any exception while reading these values or building the definition is
                    // swallowed by the catch below, so that prefix just adds nothing to the list.
                    var path      = key.GetValue("Path").ToString();
                    var version   = key.GetValue("Version").ToString();
                    var title     = key.GetValue("Title").ToString();
                    

                    // A fresh instance of Definition's runtime type is created so each install
                    // found gets its own object. This needs a public parameterless constructor and
                    // a non-null Definition.
                    var def = (IGTDraftingDefinition)Activator.CreateInstance(Definition.GetType());
                    def.Path            = path;
                    def.Title           = title;
                    def.SoftwareVersion = version;

                    if (File.Exists(def.GetExecFile()))
                        list.Add(def);
                }
                catch
                {
                    // ignored
                }
            }
        }

        public override long ConvertToComparableVersion(string version)
        {
            // Letter form: the first four characters are the release, and the rest is the service
            // tag. For "20.1 U3": 20*100000000000 + 1*100000000 + 0 + 3. A non-'U' tag adds 1000
            // times its character code, which stays below one release step.
            if (version.Any(char.IsLetter))
            {
                // A version shorter than four characters, or one with nothing after the release,
                // throws at Substring or at serviceNo[0]. Nothing here catches that.
                var releaseNo = version.Substring(0, 4);
                var serviceNo = version.Substring(4).Trim();
                var split     = releaseNo.Split('.');

                return int.Parse(split[0]) * 100000000000L 
                       + int.Parse(split[1]) * 100000000L 
                       + (serviceNo[0] == 'U' ? 0 : 1000 * serviceNo[0])
                       + int.Parse(serviceNo.Substring(1));

            }

            var split2 = version.Split('.');
            return int.Parse(split2[0]) * 100000000000L
                   + int.Parse(split2[1]) * 100000000L
                   + int.Parse(split2[2]) * 1000
                   + int.Parse(split2[3]) * 100;
        }

        public override long GetComparableVersion()
        {
            return ConvertToComparableVersion(Definition.SoftwareVersion);
        }

        public override string GetExecFile()
        {
            return Path.Combine(GetExecutionDir(), Definition.Exe);
        }

        public override string GetExecutionDir()
        {
            return Definition.Path;
        }

        public override string GetInstallDir()
        {
            return Definition.Path;
        }

        public override string GetRelease()
        {
            // Uses the same four-character prefix as ConvertToComparableVersion, so "20.1 U3"
            // gives "20.1".
            return Definition.SoftwareVersion.Substring(0, 4);
        }

        public override string GetVersion()
        {
            // For "20.1 U3" this returns "U3", while a version without letters is returned whole.
            return Definition.SoftwareVersion.Any(char.IsLetter) 
                    ? Definition.SoftwareVersion.Substring(4).Trim() 
                    : Definition.SoftwareVersion;
        }
    }
}
