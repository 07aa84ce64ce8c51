/*
 * Keeps the shared option list ConfigOptions.Collection up to date. Each option holds a current
 * Value, a Change code and a history of (value, source, layer) tuples. StdPathGen seeds the
 * binary, text and config paths with the "default" layer. GTEnvVarReader and config file readers
 * then add values for their own layers through FillConfig, and SortByHistory orders each history
 * by layer rank, taking the last tuple as the effective value. Every write is echoed to GTLog. The
 * file also wraps the Shlwapi AssocQueryString call used to look up file associations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using RENNELIO.UI;
using static RENNELIO.UI.GTStartPage;

namespace cyrevo
{
    // The logic of this GT Config Handler transmits data from the config files and the environment variables
    // into the global list of all known config options and keeps the history of their values.
    public static class GTConfigHandler
    {
        #region Attributes
        /// <summary>
        /// Option name under which the tool's base folder is kept; the text, config and help paths
        /// are all resolved relative to it.
        /// </summary>
        private const string binpath = "gt_binpath";
        /// <summary>
        /// Used as both the source and the layer for seeded values; ChangeFill maps it to an empty
        /// change code, and SortByHistory ranks it lowest as "DEFAULT".
        /// </summary>
        private const string constdefault = "default";
        #endregion
        #region Getter/Setter

        /// <summary>
        /// Full path of the help folder for the chosen UI language, set by StdPathGen.
        /// </summary>
        public static string LangPath { get; set; } = string.Empty;
        #endregion
        /// <summary>
        /// The text, conf and help arguments are paths relative to the binary folder. Paths are
        /// only built and recorded, never checked for existence, and the method returns true
        /// whenever it runs to the end.
        /// </summary>
        public static bool StdPathGen(string bin, string text, string conf, string help)
        {
            // creating variables with GT paths to do a few checks for the presents of the Genius Install.
            // Is the gt_binpath existing? 
            if (string.IsNullOrWhiteSpace(CfgValReader(binpath)))
            {
                // With no binary path configured, the folder of the entry assembly is used;
                // GetFullPath normalises it to an absolute path.
                FillConfig(
                    binpath,
                    Path.GetFullPath(
                        Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)),
                    constdefault, constdefault);

            }
            else
                FillConfig(binpath, CfgValReader(binpath), constdefault, constdefault);

            // Is the gt_textpath existing?
            FillConfig("gt_textpath", Path.GetFullPath(Path.Combine(CfgValReader(binpath), text)), constdefault, constdefault);

            // Is the gt_conf_app-Path appended to gt_binpath (maybe incorrect)?
            FillConfig("gt_conf_app", Path.GetFullPath(Path.Combine(CfgValReader(binpath), conf)), constdefault, constdefault);

            // creating gt_version_string
            try
            {
                // A missing version.txt throws here, so the catch below skips the version entry
                // entirely and leaves that option unchanged.
                var content = File.ReadAllLines(Path.Combine(CfgValReader("gt_textpath"), "version.txt"));
                foreach (var line in content)
                {
                    if (line.StartsWith("gt_version_string"))
                    {
                        // Split('=')[1] keeps only the text between the first and second '=',
                        // untrimmed, so "gt_version_string=2.1" yields "2.1". A matching line with
                        // no '=' throws and ends the scan through the same catch. If several lines
                        // match, each one is added to the history and the last one read wins.
                        FillConfig("gt_version_string", line.Split('=')[1], Path.Combine(CfgValReader("gt_textpath"), "version.txt"), constdefault);
                    }
                }
            }
            // no version.txt in text folder
            catch
            {
            }
            // A new GTSettingsMenu instance is created only to read its De check box; IsChecked is
            // a nullable bool, so only an explicit true selects German.
            if (new GTSettingsMenu().De.IsChecked == true)
            {
                //get right Path for Helpfolder branch de oder en branch
                LangPath = Path.GetFullPath(Path.Combine(CfgValReader(binpath), help + "\\de"));
            }
            else
            {
                // get right Path for Helpfolder branch de oder en branch
                LangPath = Path.GetFullPath(Path.Combine(CfgValReader(binpath), help + "\\en"));
            }
            return true;
        }

        #region Reader/Writer
        #region Initial Writer
        /// <summary>
        /// Every option whose name matches exactly is updated, so duplicate names all receive the
        /// value. An unknown name changes nothing and still returns true. The value is appended to
        /// the history, so repeated calls build the record that SortByHistory later ranks.
        /// </summary>
        public static bool FillConfig(string _confName, string _confValue, string _source, string layer)
        {
            foreach (GTConfigOption entry in ConfigOptions.Collection)
            {
                if (entry.Name == _confName)
                {
                    entry.Value = _confValue;       // entry points to the original list position with each loop. 
                    entry.Change = ChangeFill(layer);
                    entry.HistoryVal.Add(Tuple.Create(_confValue, _source, layer));
                    // Logs the tuple just appended, which lets GTLog group lines by source file
                    // and layer.
                    GTLog.Logger(entry.Name, entry.HistoryVal[entry.HistoryVal.Count - 1]);
                }
            }
            return true;
        }
        #endregion
        #region change Writer
        /// <summary>
        /// Changes the value without adding history. Last throws if no earlier tuple holds this
        /// exact value and layer, so the value must already have been recorded through the
        /// four-argument overload or CfgHistAdder.
        /// </summary>
        public static bool FillConfig(string _confName, string _confValue, string _layer)
        {
            foreach (var entry in ConfigOptions.Collection)
            {
                if (entry.Name == _confName)
                {
                    entry.Change = ChangeFill(_layer);
                    entry.Value = _confValue;

                    GTLog.Logger(
                        entry.Name,
                        entry.HistoryVal[
                            entry.HistoryVal.IndexOf(entry.HistoryVal.Last(xy => xy.Item1 == entry.Value && xy.Item3 == _layer))]
                        );

                }
            }
            return true;
        }
        #endregion;
        #region change string decoder
        /// <summary>
        /// Turns a layer name into the short change code shown for an option. Matching is
        /// case-sensitive, unlike the upper-casing done in SortByHistory. A layer written as an
        /// environment reference, e.g. "%GT_USER_CFG%", falls to the default branch and yields
        /// "ENV"; any other unknown layer yields an empty code.
        /// </summary>
        private static string ChangeFill(string _layer)
        {
            // Changes arre NEW ,LANG,EnvVARS, hard app, hard unit, hard project, hard user
            switch (_layer)
            {
                case (constdefault):
                    return "";     //no change made yet
                case ("EnvVars"):
                    return "ENV";  //change the environment variables are responsible for
                case ("Language"):
                    return "LANG";      //language change
                #region pathLvl
                case ("app"):
                    return "APP";  //change the given app.dir Setting is responsible for
                case ("unit"):
                    return "UNIT";     //as above plus specific for unit and/or plant
                case ("project"):
                    return "PROJ"; //like ABOVE just for projects
                case ("user"):
                    return "USER"; //forced by the user to be changed again a last
                #endregion
                default:
                    if (_layer.Contains("%")) return "ENV";
                    else return string.Empty;

            }
        }
        #endregion

        #endregion
        #region ConfigAlts Filler

        #region Filler




        /// <summary>
        /// Alternative values are kept apart from the history and never affect Value. Layers other
        /// than the four path levels are dropped, and repeated calls add duplicates.
        /// </summary>
        public static void CfgAltListFiller(GTConfigOption.AltVal altValue)
        {
            foreach (var entry in ConfigOptions.Collection)
            {
                if (entry.Name == altValue.CfgName)
                {
                    switch (altValue.CfgLayer)
                    {
                        case ("app"):
                            entry.AppAltValues.Add(altValue);
                            break;
                        case ("unit"):
                            entry.UnitAltValues.Add(altValue);
                            break;
                        case ("project"):
                            entry.ProjectAltValues.Add(altValue);
                            break;
                        case ("user"):
                            entry.UserAltValues.Add(altValue);
                            break;
                        default: break;
                    }

                }
            }
        }


        #endregion
        #endregion
        #region ConfigERaeder for internal External use
        /// <summary>
        /// Returns the first matching option's value, or an empty string for an unknown name. For
        /// gt_resource_folder a trailing backslash is ensured, so "C:\res" becomes "C:\res\" and
        /// callers can append file names directly.
        /// </summary>
        public static string CfgValReader(string confName)
        {
            foreach (GTConfigOption entry in ConfigOptions.Collection)
            {
                if (entry.Name == confName)
                {
                    if (confName == "gt_resource_folder" && !entry.Value.EndsWith("\\"))
                        return entry.Value + "\\";
                    else
                        return entry.Value;

                }
            }



            return "";
        }
        /// <summary>
        /// Returns the option's own list object, so changes a caller makes to it alter that
        /// option's history; an unknown name gets a fresh, unlinked empty list.
        /// </summary>
        public static List<Tuple<string, string, string>> CfgHistReader(string confName)
        {
            foreach (var entry in ConfigOptions.Collection)
            {
                if (entry.Name == confName)
                {
                    return entry.HistoryVal;

                }
            }
            return new List<Tuple<string, string, string>>();
        }
        #endregion

        #region ConfigHistAdder
        /// <summary>
        /// Replaces the history with the caller's list object rather than copying it, and logs
        /// every tuple as "layer: value Source: source". The "_notlast" suffix is removed only from
        /// the logged heading, not from the option name.
        /// </summary>
        public static bool CfgHistAdder(string _confName, List<Tuple<string, string, string>> nuHistory)
        {
            foreach (GTConfigOption entry in ConfigOptions.Collection)
            {
                if (entry.Name == _confName)
                {
                    entry.HistoryVal = nuHistory;

                    GTLog.Logger("*** New History ***");
                    GTLog.Logger(@"*** " + _confName.Replace("_notlast","") + " ***" + "\r\n");
                    foreach (var history in entry.HistoryVal)
                    {
                        GTLog.Logger(history.Item3 + ": " + history.Item1 + " Source: " + history.Item2);
                    }

                }
            }
            return true;

        }

        /// <summary>
        /// Ranks each history by layer, DEFAULT lowest and USER highest, then takes the last tuple
        /// as the effective value. Example: (a, default), (b, user), (c, app) sorts to default,
        /// app, user, so Value becomes b and Change becomes "USER". List.Sort is not stable, so
        /// which of several tuples from the same layer ends up last is not guaranteed.
        /// </summary>
        public static void SortByHistory()
        {
            foreach (var entry in ConfigOptions.Collection)
            {
                var resolveList = new Dictionary<string, int>

                {
                    { "DEFAULT", 0 },
                    { "LANGUAGE", 1 },
                    { "ENVVARS", 2 },
                    { "APP", 3 },
                    { "UNIT", 4 },
                    { "PROJECT", 5 },
                    { "USER", 6 }
                };

                entry.HistoryVal.Sort((emp1, emp2) =>
                {
                    try
                    {
                        // Layer names are compared upper-cased, so "EnvVars" and "Language" match
                        // their ENVVARS and LANGUAGE ranks.
                        return resolveList[emp1.Item3.ToUpper()].CompareTo(resolveList[emp2.Item3.ToUpper()]);

                    }
                    catch (Exception)
                    {
                        MessageBox.Show("I HAVE NOT FOUND !!!! " + emp1.Item3.ToUpper() + " OR " + emp2.Item3.ToUpper() + " What the fuck ? "
                            );
                    }
                    // A layer missing from the rank table compares as equal to the other layer
                    // after the message is shown.
                    return 0;
                });
                // this sorts the history List by a star rank, which state has the highest change to be the actual value
                //Last Position is the actual value, has to be set manual, but works
                entry.Value = entry.HistoryVal.Last().Item1;
                //and prepare a change string for writer
                entry.Change = ChangeFill(entry.HistoryVal.Last().Item3);
            }

        }
        #endregion
    }
    #region EnvVar reader
    /// <summary>
    /// Copies five known environment variables into their matching options. The source is recorded
    /// as "%NAME%" and the layer as "EnvVars", which ChangeFill reports as "ENV" and SortByHistory
    /// ranks above defaults and language values but below every file layer.
    /// </summary>
    internal class GTEnvVarReader
    {
        public const string SourceAbbr = "EnvVars";
        public void EnvVarConf()
        {
            string[] envarray =
            {
                "GT_CONF_DIR",
                "GT_UNIT_CFG",
                "GT_PROJECT_CFG",
                "GT_USER_CFG",
                "SUT_CFG_EXPORT"
            };

            foreach (var envVar in envarray)
            {
                string val = Environment.GetEnvironmentVariable(envVar);
                // Unset and empty variables are skipped, so they never add history entries.
                if (!string.IsNullOrEmpty(val))
                {
                    switch (envVar)
                    {
                        case "GT_CONF_DIR":
                            GTConfigHandler.FillConfig("gt_conf_app", val, "%" + envVar + "%", SourceAbbr);
                            break;
                        case "GT_UNIT_CFG":
                            GTConfigHandler.FillConfig("gt_conf_unit", val, "%" + envVar + "%", SourceAbbr);
                            break;
                        case "GT_PROJECT_CFG":
                            GTConfigHandler.FillConfig("gt_conf_project", val, "%" + envVar + "%", SourceAbbr);
                            break;
                        case "GT_USER_CFG":
                            GTConfigHandler.FillConfig("gt_conf_user", val, "%" + envVar + "%", SourceAbbr);
                            break;
                        case "SUT_CFG_EXPORT":
                            GTConfigHandler.FillConfig("gt_show_license_dialog", val, "%" + envVar + "%", SourceAbbr);
                            break;
                        default: break;
                    }
                }
            }
        }
        /// <summary>
        /// GetEnvironmentVariable returns null, not an exception, for an undefined name, so callers
        /// receive null in that case; the catch only handles errors such as a denied lookup.
        /// </summary>
        public static string EnvVarRead(string _key)
        {
            string ergebnis = string.Empty;
            try
            {
                ergebnis = Environment.GetEnvironmentVariable(_key);
            }
            catch
            {
                GTLog.Logger("Key: " + _key + " is not defined by an environment variable. Are you missing a reference?");
            }
            return ergebnis;
        }
    }
    #endregion
    #region Assoc Browser Picker

    class GTAssocBrowserFinder
    {
        [DllImport(@"Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern uint AssocQueryString(AssocFuncs flags, AssocStr str,
            string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, ref uint pcchOut);

        /// <summary>
        /// Two calls are needed: the first, with no buffer, asks only for the required length
        /// (including the terminating null), and the second fills a buffer of that size.
        /// </summary>
        public static string AssocQueryString(AssocStr association, string extension)
        {
            uint length = 0;
            // With a null output buffer the API reports success with S_FALSE (1) and writes the
            // needed size into length; any other result is treated as failure.
            uint ret = AssocQueryString(AssocFuncs.None, association, extension, null, null, ref length);
            if (ret != 1)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            var sb = new StringBuilder((int)length);
            ret = AssocQueryString(AssocFuncs.None, association, extension, null, sb, ref length);
            // S_OK (0) means the buffer now holds the associated string.
            if (ret != 0)
            {
                throw new InvalidOperationException("Could not determine associated string");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Mirrors the Windows ASSOCF flag values; this class only ever passes None.
        /// </summary>
        [Flags]
        public enum AssocFuncs
        {
            None = 0,
            Init_NoRemapCLSID = 0x1,
            Init_ByExeName = 0x2,
            Open_ByExeName = 0x2,
            Init_DefaultToStar = 0x4,
            Init_DefaultToFolder = 0x8,
            NoUserSettings = 0x10,
            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,
            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,
            Init_IgnoreUnknown = 0x400,
            Init_Fixed_ProgId = 0x800,
            Is_Protocol = 0x1000,
            Init_For_File = 0x2000,
        }

        /// <summary>
        /// Mirrors the Windows ASSOCSTR values: numbering starts at 1, each later member is one
        /// higher, and Max only marks the end of the range.
        /// </summary>
        public enum AssocStr
        {
            Command = 0x1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DDECommand,
            DDEIfExec,
            DDEApplication,
            DDETopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension,
            DropTarget,
            DelegateExecute,
            Supported_Uri_Protocols,
            ProgID,
            AppID,
            AppPublisher,
            AppIconReference,
            Max
        }
    }

    #endregion

}
