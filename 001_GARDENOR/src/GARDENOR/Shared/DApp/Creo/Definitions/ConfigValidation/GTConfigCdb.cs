/*
 * Loads the option catalogue for one Creo configuration version from an SQLite database under the
 * application root and checks configuration options against it. GTConfigCdb maps each option name
 * to its GTPtcConfigDefinition. CheckOption writes onto the option it is given a validation
 * result, a default flag and, when a key or value is unknown, the closest known spelling.
 * GTConfigValidationHolder keeps one GTConfigCdb per version string, so the database is read only
 * the first time a version is asked for.
 */
using F23.StringSimilarity;
using GARDENOR.Shared.DApp.Creo.App;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation
{
    /// <summary>
    /// Keyed by the Name column exactly as stored with the default case-sensitive comparer;
    /// CheckOption upper-cases the key before every lookup, so only upper-case stored names can
    /// ever match.
    /// </summary>
    [Serializable]
    public class GTConfigCdb : Dictionary<string, GTPtcConfigDefinition>
    {
        /// <summary>
        /// Deserialization constructor; only the dictionary entries are restored, through the base
        /// class.
        /// </summary>
        protected GTConfigCdb(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
        /// <summary>
        /// Fills the dictionary from the table chosen for the given version. Any failure is
        /// swallowed, leaving the dictionary empty or holding the rows added before the failure;
        /// CheckOption treats an empty catalogue as accepting everything.
        /// </summary>
        public GTConfigCdb(string version)
        {
            try
            {
                string dbFilePath = Path.Combine(GTAppUtil.GetRootDir(), "software", "creoConfig.db");
                string cleanedPath = GTFileUtil.NormalizePath(dbFilePath);
                // If the normalized path begins with a single backslash, a second one is prepended
                // so it reads as a UNC share path like \\server\share.
                cleanedPath = cleanedPath.StartsWith("\\") ? "\\"+cleanedPath : cleanedPath; // For UNC path
                using SQLiteConnection dbConnection = new SQLiteConnection("Data Source=" + cleanedPath + ";Version=3;Password=<DB_PASSWORD>");
                dbConnection.Open();
                // First checks whether a table named exactly after the version exists.
                string sql = "SELECT name FROM sqlite_master WHERE type = 'table' AND name = @name";
                using (SQLiteCommand fmd = new SQLiteCommand(sql, dbConnection))
                {
                    fmd.Parameters.AddWithValue("@name", version);
                    using (SQLiteDataReader rdr = fmd.ExecuteReader())
                    {
                        if (!rdr.HasRows)
                        {
                            var vSql = "SELECT Tablename FROM versions WHERE name = @name";
                            using (SQLiteCommand vFmd = new SQLiteCommand(vSql, dbConnection))
                            {
                                // With no such table, the versions table maps the first five
                                // characters of the version to a table name; a version shorter
                                // than five characters throws here and ends loading through the
                                // outer catch.
                                vFmd.Parameters.AddWithValue("@name", version.Substring(0, 5));
                                using (SQLiteDataReader vRdr = vFmd.ExecuteReader())
                                {
                                    // If several rows match, the last one read wins; with no row
                                    // the original version string is kept, and the SELECT below
                                    // then fails on the missing table.
                                    while (vRdr.Read())
                                    {
                                        version = Convert.ToString(vRdr["Tablename"]);
                                    }
                                }
                            }
                        }
                    }
                }

                // A table name cannot be bound as a parameter, so it is quoted as an SQLite
                // identifier with any embedded double quotes doubled.
                string commandText = "SELECT Name, ConfigValues, DefaultValue FROM \"" + version.Replace("\"", "\"\"") + "\"";
                using (SQLiteCommand command = new SQLiteCommand(commandText, dbConnection))
                using (SQLiteDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        string name = Convert.ToString(reader["Name"]);
                        string values = Convert.ToString(reader["ConfigValues"]);
                        string defaults = Convert.ToString(reader["DefaultValue"]);
                        // Add throws on a repeated Name, which stops loading at that row.
                        Add(name, new GTPtcConfigDefinition(name, values, defaults));
                    }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// compares the given values with the creo default configuration.
        /// </summary>
        /// <param name="option">the option, which should be checked</param>
        public void CheckOption(GTPtcConfigOption option)
        {
            string key = option.Key;
            string value = option.Value;
            try
            {
                // An empty catalogue, from a failed or empty load, accepts every option as Ok.
                if (Count == 0)
                {
                    option.Validation = GTConfigValidationResult.Ok;
                    option.IsDefaultOption = false;
                }
                else if (!ContainsKey(key.ToUpper()))
                {
                    // Unknown key: a close key is suggested if one exists, and the option is
                    // marked KeyNotFound.
                    SearchNearestKey(option);
                    option.Validation = GTConfigValidationResult.KeyNotFound;
                    option.IsDefaultOption = false;
                }
                else if (this[key.ToUpper()].Values.Count == 0 || this[key.ToUpper()].Values[0].Equals(string.Empty))
                {
                    // A definition that lists no allowed values accepts any value.
                    option.Validation = GTConfigValidationResult.Ok;
                    option.IsDefaultOption = false;
                }
                else if (!this[key.ToUpper()].Values.Contains(value.ToUpper()))
                {
                    // The list is searched for the upper-cased option value, so stored allowed
                    // values must be upper case to match.
                    SearchNearestValue(option);
                    option.IsDefaultOption = false;
                    option.Validation = GTConfigValidationResult.ValueNotFound;
                }
                else
                {
                    // Known key and allowed value: only the default flag and default text are set,
                    // and Validation keeps whatever the option already held. The comparison
                    // ignores case, so "YES" against a stored default "yes" gives true.
                    option.IsDefaultOption = option.Value.Equals(this[key.ToUpper()].DefaultValue, StringComparison.OrdinalIgnoreCase);
                    option.DefaultOption = this[key.ToUpper()].DefaultValue;
                }
            }
            catch
            {
                // Any exception, such as a null key or value, falls back to Ok instead of
                // reporting an error.
                option.Validation = GTConfigValidationResult.Ok;
                option.IsDefaultOption = false;
            }
        }


        /// <summary>
        /// Compares the lower-cased option key with every key by Damerau edit distance. The limit
        /// starts at 1.3, so only keys within one edit qualify, and each accepted key lowers the
        /// limit to its own distance; a later key at an equal distance replaces an earlier one.
        /// Example: "abdc" against "ABCD" is one transposition, giving NearestKey "abcd". If
        /// nothing qualifies, NearestKey is left untouched.
        /// </summary>
        private void SearchNearestKey(GTPtcConfigOption option)
        {
            Damerau damerau = new Damerau();
            double max = 1.3;
            foreach (var config in Keys)
            {
                try
                {
                    double temp = damerau.Distance(option.Key.ToLower(), config.ToLower());
                    if (temp > max) continue;
                    max = temp;
                    option.NearestKey = config.ToLower();
                }
                catch
                {

                }
            }
        }


        /// <summary>
        /// Same search as SearchNearestKey, over the allowed values of the option's key; the result
        /// goes to NearestValue.
        /// </summary>
        private void SearchNearestValue(GTPtcConfigOption option)
        {
            Damerau damerau = new Damerau();
            double max = 1.3;
            foreach (var config in this[option.Key.ToUpper()].Values)
            {
                try
                {
                    double temp = damerau.Distance(option.Value.ToLower(), config.ToLower());
                    if (temp > max) continue;
                    max = temp;
                    option.NearestValue = config.ToLower();
                }
                catch
                {

                }
            }
        }
    }

    /// <summary>
    /// Process-wide cache of GTConfigCdb instances keyed by version string.
    /// </summary>
    public class GTConfigValidationHolder
    {
        private static GTConfigValidationHolder _instance;
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, GTConfigCdb> _cdbs;

        /// <summary>
        /// Created lazily on first access.
        /// </summary>
        public static GTConfigValidationHolder Instance => _instance ?? (_instance = new GTConfigValidationHolder());

        private GTConfigValidationHolder()
        {
            _cdbs = new System.Collections.Concurrent.ConcurrentDictionary<string, GTConfigCdb>();
        }

        public GTConfigCdb GetOrCreateValidationContext(string file)
        {
            // A catalogue is built on the first request for a string and kept even if loading
            // failed, so later calls reuse it without reading the database again.
            if (!_cdbs.ContainsKey(file)) _cdbs[file] = new GTConfigCdb(file);
            return _cdbs[file];
        }
    }
}
