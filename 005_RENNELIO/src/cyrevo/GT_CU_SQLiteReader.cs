/*
 * Loads configuration option definitions from "gt_cfg_optionen.sqlite", which sits beside the
 * entry assembly, into ConfigOptions.Collection. The description and value range columns are
 * chosen from the first two letters of the "lang" setting. Without update_items, existing options
 * only get their description and range refreshed and new options are added. With update_items,
 * matching options are reset to their defaults in place. Creating an instance loads the data once
 * and registers for GTLangChangedMessage, so a change of language reloads descriptions and
 * refreshes the default view.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using cyrevo.UI;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO;
using RENNELIO.Messages;
using static RENNELIO.UI.GTStartPage;

namespace cyrevo
{
    public class GT_CU_SQLiteReader
    {
        private const string dbName = @"gt_cfg_optionen.sqlite";

        /// <summary>
        /// The overwrite flag is passed on as update_items.
        /// </summary>
        public static void ReReadDb(bool overwrite)
        {
            ReadDb(overwrite);
        }

        private void ReReadDescriptions(GTLangChangedMessage obj)
        {
            ReadDb();
            CollectionViewSource.GetDefaultView(ConfigOptions.Collection).Refresh();
        }

        public static void ReadDb(bool update_items = false)
        {
            try
            {
                string baseLoc = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                string myC = System.IO.Path.Combine(baseLoc, dbName);

                // Only pairs of backslashes, such as a UNC prefix, are doubled; single separators
                // stay as they are.
                myC = myC.Replace(@"\\", @"\\\\"); //SQLite funktioniert nur, wenn slashes verdoppelt werden

                using var cnn = new SQLiteConnection("URI=file:" + myC);

                cnn.Open();

                using SQLiteCommand query = new SQLiteCommand(cnn);

                // For example, "de-DE" becomes "DE" and selects Description_DE and Value_Range_DE.
                // A value shorter than two characters makes Substring throw, which the catch below
                // reports.
                var lang = (string)GTGlobals.Config.Get("lang");

                lang = lang.Substring(0, 2).ToUpper();

                // The code is joined into the column names of the SQL text, so anything other than
                // letters is rejected before the query is built.
                if (!lang.All(char.IsLetter)) throw new ArgumentException("Invalid language code: " + lang);

                query.CommandText = @"SELECT GtfCoption, Default_Values, Hidden, Optionen, Description_" + lang + " AS descr, Value_Range_" + lang + " AS vRange FROM gtdaoptionen ORDER BY GtfCoption ASC"; //alle Infos werden von der Datenbank "gtdaoptionen" geholt 

                SQLiteDataReader reader = query.ExecuteReader();

                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        // The database name "gt_confpath" is stored as "gt_conf_app", the name
                        // PathChecker exempts from the configuration-folder prefix.
                        var optName = reader["GTfCoption"].ToString() == "gt_confpath" ? "gt_conf_app" : reader["GTfCoption"].ToString();
                        if (ConfigOptions.Collection.Any(n => n.Name == optName) && !update_items)
                        {
                            var m = ConfigOptions.Collection.Where(n => n.Name == optName).ElementAt(0);
                            m.Description = reader["descr"].ToString().Trim();
                            m.ValueRange = reader["vRange"].ToString().Trim();
                        }
                        else
                        {
                            GTConfigOption cfgOption;
                            // In update mode an existing option object is changed in place and not
                            // added to the collection again.
                            if (update_items)
                            {
                                if (ConfigOptions.Collection.Any(n => n.Name == optName))
                                    cfgOption = ConfigOptions.Collection.Where(n => n.Name == optName).ElementAt(0);
                                else cfgOption = new GTConfigOption();
                            }
                            else cfgOption = new GTConfigOption();


                            if (reader["GTfCOption"].ToString() != "gt_confpath")
                            {
                                cfgOption.Name = reader["GTfCoption"].ToString();
                            }
                            else
                            {
                                cfgOption.Name = "gt_conf_app";
                            }
                            cfgOption.Value = reader["Default_Values"].ToString().Trim();
                            cfgOption.DefaultVal = reader["Default_Values"].ToString().Trim();
                            // The history is reset to one entry, the default value.
                            cfgOption.HistoryVal.Clear();
                            cfgOption.HistoryVal.Add(Tuple.Create(reader["Default_Values"].ToString().Trim(),"default","default"));
                            cfgOption.Description = reader["descr"].ToString().Trim();
                            cfgOption.RegexVal = reader["Optionen"].ToString().Trim();
                            cfgOption.Change = string.Empty;
                            // The cast needs the column value to come back as a bool. Any other
                            // value throws, which ends the load, and the rows already read are
                            // kept.
                            cfgOption.Hidden = (bool)reader["Hidden"];
                            cfgOption.ValueRange = reader["vRange"].ToString().Trim();

                            if (!update_items) ConfigOptions.Collection.Add(cfgOption);
                        }
                    }
                    // The command and the connection are disposed by their using declarations when
                    // the try block ends.
                    reader.Close();
                }
                cnn.Close();
            }
            catch (Exception ex)
            {
                // The message includes the full exception text.
                MessageBox.Show(
                    "ERROR: GT Configuration Utility encountered a problem while trying to access the database. Make sure you are permitted to read and write to the corresponding drive and folder\r\n" +
                    ex);
            }
        } 

        public GT_CU_SQLiteReader()
        {
            Messenger.Default.Register<GTLangChangedMessage>(this, ReReadDescriptions);
            ReadDb();
        }
    }
}
