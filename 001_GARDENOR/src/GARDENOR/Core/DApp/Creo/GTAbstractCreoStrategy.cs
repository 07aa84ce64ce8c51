/*
 * Finds installations in the registry and answers path, version and language questions for one
 * installed copy; it is the shared base of the two version-specific strategies. SetDefinition ties
 * a strategy to one definition, and nearly every method reads from that Definition, so it must be
 * set before any other call. In discovery, a subclass's ReadRegistry calls ApplyRegistryValues,
 * which builds fresh definitions of the same runtime type, fills them by reflection through
 * SetProperty and keeps those that pass Validate. ApplyLangValues fills the two language lists
 * that the getters return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Api.DApp.Creo;
using Api.Enums.SUT;
using Shared;
using Shared.DApp.Generic;
using Shared.Enums;
using Shared.Extensions;
using Shared.Util;

namespace GARDENOR.Core.DApp.Creo
{
    public abstract class GTAbstractCreoStrategy : IGTCreoStrategy
    {
        /// <summary>
        /// StringRepresenation of HKEy_Local_MACHINE
        /// </summary>
        protected const string Hklm = @"HKEY_LOCAL_MACHINE\";

        /// <summary>
        /// Key prefixes below HKLM that both subclasses search in this order, the 32-bit view
        /// first. The entries ending in a space are joined directly to Definition.Name, so the name
        /// becomes part of the same key segment instead of a child key.
        /// </summary>
        protected readonly string[] Loc = { @"SOFTWARE\WOW6432Node\PTC\", @"SOFTWARE\WOW6432Node\PTC\PTC ", @"SOFTWARE\PTC\", @"SOFTWARE\PTC\PTC " };

        public List<GTCreoLangId> AllLang { get; protected set; }

        protected GTGenericCreoAppDefinition Definition { get; set; }

        /// <summary>
        /// Starts with None and System; stays null until an ApplyLangValues run gets past the
        /// directory scan.
        /// </summary>
        public List<GTCreoLangId> InstalledLang { get; protected set; }

        public abstract long ConvertToComparableVersion(string version);

        public abstract void SetByPath(string path);

        public virtual string GetCommonsDirRelative()
        {
            // Both paths become file URIs so that MakeRelativeUri can express CommonFilesLocation
            // as seen from InstallDir; a null or non-absolute path makes the Uri constructor
            // throw.
            Uri installUri = new(Definition.InstallDir);
            Uri commonsUri = new(Definition.CommonFilesLocation);

            Uri relativeUri = installUri.MakeRelativeUri(commonsUri);
            // Only %20 is reversed; other escaped characters stay encoded, and separators come
            // back as forward slashes.
            return relativeUri.ToString()
                              .Replace("%20", " ");  // .NET will encode a uri string as an uri. So blank become as "%20" and we need to reverse it.
        }

        /// <summary>
        /// Rebuilds AllLang from the enum and InstalledLang from folder names under
        /// InstallDir\text, not the CommonFilesLocation folder that GetTextDir uses. Any failure,
        /// such as a missing text folder, is swallowed; AllLang may then be replaced while
        /// InstalledLang keeps its previous value.
        /// </summary>
        public void ApplyLangValues()
        {
            try
            {
                IEnumerable<GTCreoLangId> languages = ((GTCreoLangId[])Enum.GetValues(typeof(GTCreoLangId))).Cast<GTCreoLangId>();
                AllLang = languages.ToList();

                var dirs = Directory.GetDirectories(Path.Combine(Definition.InstallDir, "text"));
                // None and System are always offered, even when no folder matches; 13 is only the
                // initial capacity, room for these two plus the eleven known folder names.
                InstalledLang = new List<GTCreoLangId>(13) { GTCreoLangId.None, GTCreoLangId.System };
                var dirNames = dirs.Select(Path.GetFileName);
                //(chinese_cn, chinese_tw, french, german, italian, japanese, korean, portuguese_br, russian, spanish, usascii)
                foreach (var langStr in dirNames!)
                {
                    // ToLower makes matching case-insensitive and unknown folder names are
                    // ignored; the Contains checks keep a language once even when "German" and
                    // "german" both exist.
                    switch (langStr.ToLower())
                    {
                        case "chinese_cn":
                            if (!InstalledLang.Contains(GTCreoLangId.ChinesiseSimple))
                                InstalledLang.Add(GTCreoLangId.ChinesiseSimple);
                            break;
                        case "chinese_tw":
                            if (!InstalledLang.Contains(GTCreoLangId.Chinesise))
                                InstalledLang.Add(GTCreoLangId.Chinesise);
                            break;
                        case "french":
                            if (!InstalledLang.Contains(GTCreoLangId.France))
                                InstalledLang.Add(GTCreoLangId.France);
                            break;
                        case "german":
                            if (!InstalledLang.Contains(GTCreoLangId.German))
                                InstalledLang.Add(GTCreoLangId.German);
                            break;
                        case "italian":
                            if (!InstalledLang.Contains(GTCreoLangId.Italian))
                                InstalledLang.Add(GTCreoLangId.Italian);
                            break;
                        case "japanese":
                            if (!InstalledLang.Contains(GTCreoLangId.Japanise))
                                InstalledLang.Add(GTCreoLangId.Japanise);
                            break;
                        case "korean":
                            if (!InstalledLang.Contains(GTCreoLangId.Corean))
                                InstalledLang.Add(GTCreoLangId.Corean);
                            break;
                        case "portuguese_br":
                            if (!InstalledLang.Contains(GTCreoLangId.Portuguese))
                                InstalledLang.Add(GTCreoLangId.Portuguese);
                            break;
                        case "russian":
                            if (!InstalledLang.Contains(GTCreoLangId.Russian))
                                InstalledLang.Add(GTCreoLangId.Russian);
                            break;
                        case "spanish":
                            if (!InstalledLang.Contains(GTCreoLangId.Spanish))
                                InstalledLang.Add(GTCreoLangId.Spanish);
                            break;
                        case "usascii":
                            if (!InstalledLang.Contains(GTCreoLangId.English))
                                InstalledLang.Add(GTCreoLangId.English);
                            break;
                    }
                }
                // Sort the list
                InstalledLang = InstalledLang.OrderBy(x => (int)x).ToList();
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Builds one batch line that calls the executable with pro_wait and passes on the batch's
        /// own arguments through %*; borrow mode drops psf and the filtered arguments. Example:
        /// exec C:\I\bin\x.exe, psf a.psf and no arguments give: call "C:\I\bin\x.exe"  "a.psf"
        /// pro_wait  %*.
        /// </summary>
        public string GetCreoStartString(string psf, bool borrow)
        {
            string tmp;
            try
            {
                // Any failure in the shared argument helper only drops those arguments from the
                // line.
                tmp = GTAbstractGlobals.CmdArgs.FilteredArgsAsString(":");
            }
            catch
            {
                tmp = string.Empty;
            }

            return borrow
                    ? "call \"" + GetExecFile() + "\" -borrow pro_wait %*"
                    : "call \"" + GetExecFile() + "\"  \"" + psf + "\" pro_wait " + tmp + " %*";
        }

        /// <summary>
        /// Goes one level up from InstallDir to a sibling Common Files folder; CommonFilesLocation
        /// is not read.
        /// </summary>
        public string GetPfPlStatus()
        {
            return Path.Combine(GetInstallDir(), "..", "Common Files", "x86e_win64", "obj", "plpf_status.exe");
        }

        public virtual string GetExecFile()
        {
            return Path.Combine(GetExecutionDir(), Definition.Exe);
        }

        public virtual string GetExecutionDir()
        {
            return Path.Combine(Definition.InstallDir, "bin");
        }

        public virtual string GetInstallDir()
        {
            return Definition.InstallDir;
        }

        public virtual string GetProeRelease()
        {
            return "creo" + Definition.Release.Substring(0, 1);
        }

        public virtual string GetPsfFile(string psf)
        {
            return Path.Combine(GetExecutionDir(), psf);
        }

        public virtual string GetRelease()
        {
            return Definition.Release;
        }

        public virtual string GetTextDir()
        {
            return Path.Combine(Definition.CommonFilesLocation, "text");
        }

        public virtual string GetVersion()
        {
            return Definition.Shipcode.IsEmpty() ? GetRelease() : Definition.Shipcode;
        }

        /// <summary>
        /// The definition's constructor calls this, and every getter here reads through it.
        /// </summary>
        public void SetDefinition(GTGenericCreoAppDefinition definition)
        {
            Definition = definition;
        }

        public List<GTCreoLangId> GetInstalledLangs()
        {
            return InstalledLang;
        }

        public List<GTCreoLangId> GetAllLangs()
        {
            return AllLang;
        }

        public abstract long GetComparableVersion();

        /// <summary>
        /// Parses the Windows-Registry and tries to find all valid installations.
        /// </summary>
        /// <returns>Returns a IEnumerable{GTAppDefinition}</returns>
        public abstract IEnumerable<IGTAppDefinition> ReadRegistry();

        /// <summary>
        /// For each subkey, creates a definition of Definition's runtime type through a constructor
        /// taking the AppId, copies every registry value whose name matches a property, and keeps
        /// it only if Validate passes. Null names are skipped; if no such constructor exists,
        /// Activator throws out of this method.
        /// </summary>
        protected void ApplyRegistryValues(ICollection<IGTAppDefinition> list, string regPath, IEnumerable<string> subKeyNames)
        {
            foreach (var keyString in subKeyNames)
            {
                if (null == keyString)
                    continue;
                IGTCreoDefinition foundDefinition =
                        (IGTCreoDefinition)Activator.CreateInstance(Definition.GetType(),
                                                                    Definition.AppId);
                // The key is addressed in two forms: without the hive to list value names, and
                // with the HKLM prefix in regPath2 to fetch each value.
                var key = GTRegistryReaderUtil.ReadLocalMachine(regPath + @"\" + keyString + @"\");
                var regPath2 = Hklm + regPath + @"\" + keyString + @"\";

                foreach (var valueString in key.GetValueNames())
                {
                    var entry = GTRegistryReaderUtil.GetKeyValue(regPath2, valueString);
                    SetProperty(foundDefinition, valueString, entry);
                }

                // All possible values are aloaded, try to validate and then registery for edit
                if (Validate(foundDefinition))
                    list.Add(foundDefinition);
            }
        }

        /// <summary>
        /// Looks up propName among public and non-public instance properties. If none matches, obj
        /// stays unchanged; a match without a setter, or of a type other than string, makes
        /// SetValue throw.
        /// </summary>
        protected static void SetProperty(IGTCreoDefinition obj, string propName,
                                          string value)
        {
            PropertyInfo prop = obj.GetType()
                                   .GetProperty(propName,
                                                BindingFlags.Instance
                                                | BindingFlags.Public
                                                | BindingFlags.NonPublic);
            prop?.SetValue(obj, value);

        }

        /// <summary>
        /// Keeps a definition only if its common-files folder exists and the executable, resolved
        /// through that definition's own strategy, is a file on disk.
        /// </summary>
        protected static bool Validate(IGTCreoDefinition foundDefinition)
        {
            return GTFileUtil.DirectoryExists(foundDefinition.CommonFilesLocation)
                   && File.Exists(foundDefinition.GetExecFile());
        }
    }
}
