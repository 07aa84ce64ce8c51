// ReSharper disable InconsistentNaming

using System;
using System.IO;
using System.Linq;
using System.Windows;
using RENNELIO.UI;
using static RENNELIO.UI.GTStartPage; 

namespace cyrevo
{
    // This Class is responsible for the readout of the config files
    // of every config layer (gt_main.cfg and all the smaller config files listed below)
    class GTCfgFiler
    { 
        /// <summary>
        /// Order sets reading order: every layer of gt_main.cfg is read before any layer of the
        /// next file.
        /// </summary>
        private readonly string[] cfgArray = {
            "gt_main.cfg",
            "gt_library.cfg",
            "gt_forms.cfg",
            "gt_name_generator.cfg", // CATIA ONLY
            "gt_quick_access.cfg",
            "gt_material.cfg", // CATIA ONLY
            "gt_parameter.cfg",
            "gt_dimension.cfg",
            "gt_utilities.cfg",
            "gt_assembly.cfg", // CATIA ONLY
            "gt_udf_forms.cfg",
            "gt_inspect.cfg",
            "gt_modules.cfg"
        };
        // Array of Files gt_config already know of, beware changes when gt_config receives updates
        private string path = "";
        /// <summary>
        /// SortByHistory ranks user above project above unit above app, so user entries win.
        /// </summary>
        public static readonly string[] pathLvl = {
            "app",
            "unit",
            "project",
            "user"
        };
        //first position is highest, last in array is lowest!

        public string CfgPather()
        {
            // searching for the main config files
            foreach (string fileName in cfgArray)
            {
                // Each layer path is looked up anew per file, so a gt_conf_* value changed by an
                // earlier file affects the later ones.
                foreach (string lvl in pathLvl)
                {
                    // Is there a gt_conf_* path (example: gt_conf_app)
                    path = GTPathBuilder.PathChecker("gt_conf_" + lvl);

                    // Is the path right?
                    if (!string.IsNullOrWhiteSpace(path) && Directory.Exists(path))
                    {
                        if (File.Exists(Path.Combine(path, fileName)))
                            CfgReader(Path.Combine(path, fileName), lvl);
                    }
                }
            }
            // Returns only the path of the last file and layer tried, which may be blank or not
            // exist.
            return path;
        }
        private void CfgReader(string filePath, string _lvlAbbr)
        {
            using (StreamReader lines = new StreamReader(filePath))
            {
                string line;
                while ((line = lines.ReadLine()) != null)
                {
                    // Do we have a normal valid line? not a comment or Alt version
                    if (line.Contains('=') && (line.First() != ';' && line.First() != '*'))
                    {
                        // Separate the Name with trimming the possible spaces between 
                        // the Name and the "=" or ";" (e.g ggd_use_lib = true)
                        string confName = line.Substring(0, line.IndexOf("=")).Trim() ;

                        // Separate the Value with trimming the possible spaces between 
                        // the Value and the "=" (e.g ggd_use_lib =  true)
                        string confVal = line.Substring(line.IndexOf("=") + 1).Trim() ;

                        //try to save config name and config value to internal dictionary for later read
                        try
                        {
                            // Errors from storing one line are shown to the user and reading
                            // carries on with the next line.
                            GTConfigHandler.FillConfig(confName, confVal, filePath, _lvlAbbr);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.ToString());
                        }
                    }
                    #region alts
                    else if (line.Contains('=') && line.First() == ';' && !line.Substring(1, line.IndexOf("=")).Trim().StartsWith("*")) // "=" is in the line, first symbol is ";" and the name doesn't start with "*"
                    {
                        // creating a new AltVal object and feed it with Cfg Name, Value and Layer
                        var altValue = new RENNELIO.UI.GTStartPage.GTConfigOption.AltVal();
                        string[] newStr = line.Split('=');
                        // Lines with a second '=' in the value are dropped, since Split must yield
                        // exactly two parts.
                        if (newStr.Count()==2)
                        {
                            altValue.CfgName = newStr[0].Substring(1).Trim();
                            altValue.CfgValue = newStr[1].Trim();
                            altValue.CfgLayer = _lvlAbbr;

                            GTConfigHandler.CfgAltListFiller(altValue);




                        }
                    }
                    #endregion
                }

            }
        }

    }

}
