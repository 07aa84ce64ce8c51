/*
 * Persists one imported object into a SQLite database inside a single transaction. save looks the
 * object up by name in tblobjects. An unknown name gets a new row with id MAX(objID)+1. A known
 * name has its stored parameters and srcDimValues merged with the new ones through changeParamDim.
 * A name stored more than once is skipped and recorded in the static multiObjects list. updater
 * then turns the assigned properties into one UPDATE plus INSERT OR REPLACE rows for parameters
 * and dimensions, leaving the bound values in queryParameters for save to execute.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DataImporter
{
    public class tblObject
    {
        /// <summary>
        /// Each tracked setter also raises a matching _changed flag, and updater writes only the
        /// properties whose flag is set. For name, the flag adds the WHERE clause rather than a
        /// column.
        /// </summary>
        public string name
        {
            get { return this._name; }
            set
            {
                this._name = value;
                this._name_changed = true;
            }
        }
        private string _name;
        private bool _name_changed;

        public string path
        {
            get { return this._path; }
            set
            {
                this._path = value;
                this._path_changed = true;
            }
        }
        private string _path;
        private bool _path_changed;

        public int objType
        {
            get { return this._objType; }
            set
            {
                this._objType = value;
                this._objType_changed = true;
            }
        }
        private int _objType;
        private bool _objType_changed;

        public string image
        {
            get { return _image; }
            set
            {
                _image = value;
                _image_changed = true;
            }
        }
        private string _image;
        private bool _image_changed;

        public int status
        {
            get { return this._status; }
            set
            {
                this._status = value;
                this._status_changed = true;
            }
        }
        private int _status;
        private bool _status_changed;

        public string info
        {
            get { return this._info; }
            set
            {
                this._info = value;
                this._info_changed = true;
            }
        }
        private string _info;
        private bool _info_changed;

        /// <summary>
        /// The three lists are enumerated without null checks in save and updater, so they must be
        /// assigned before save is called.
        /// </summary>
        public List<KeyValuePair<string, string>> titles { get; set; }
        public List<KeyValuePair<string, string>> dimensions { get; set; }
        public List<KeyValuePair<string, string>> parameters { get; set; }
        /// <summary>
        /// When the thumbnail path option is set, all three entries must be non-empty for a
        /// thumbnail to be made. Entry 1 may start with "OR:", in which case it is replaced with
        /// the value fetched over REST, and entry 0 is passed to thumbSaver.
        /// </summary>
        public string[] thumbnail { get; set; }
        /// <summary>
        /// Shared by every instance: save adds each name it finds in more than one tblobjects row,
        /// without duplicates, and sets multiO at the same time.
        /// </summary>
        public static List<string> multiObjects { get; } = new List<string>();
        public static bool multiO { get; set; }

        public bool save()
        {
            return _save();
        }

        /// <summary>
        /// Returns false when opening the database, a query, or the final UPDATE throws, after
        /// logging the exception. It returns true when the object was written, was unchanged, or
        /// was skipped as a duplicate.
        /// </summary>
        private bool _save()
        {
            CfgParser cfg = CfgParser.getInstance();

            string newValues = "";
            string newDimensions = "";

            string query = "";
            string sInsert = "";

            try
            {
                // The database file path comes from the gtl_dataimporter_db_path option, prefixed
                // with "URI=file:".
                using (SQLiteConnection objConnectDB = new SQLiteConnection("URI=file:" + cfg.GetConfigoptionAsString("gtl_dataimporter_db_path")))
                {
                    objConnectDB.Open();

                    using (SQLiteTransaction objSqlLiteTrans = objConnectDB.BeginTransaction())
                    {
                        sharedMethods.logger("\r\n### " + name + " ###\r\n");

                        using (SQLiteCommand objCommandDB = new SQLiteCommand(objConnectDB))
                        {
                            objCommandDB.CommandText = "SELECT * FROM tblobjects WHERE name = @name";
                            // This @name parameter stays on the command and is reused by the
                            // INSERT for a new object further down.
                            objCommandDB.Parameters.AddWithValue("@name", name.Replace(@"""", @"''"));

                            SQLiteDataReader rdTableReader01 = objCommandDB.ExecuteReader();
                            int objId = -1;
                            if (rdTableReader01.HasRows == true)
                            {
                                int loopcounter = 0;

                                // Each matching row is handled here; more than one row is detected
                                // after the loop through loopcounter.
                                while (rdTableReader01.Read() == true)
                                {
                                    ++loopcounter;
                                    List<string> oldPairs = new List<string>();

                                    using (SQLiteCommand database = new SQLiteCommand(objConnectDB))
                                    {
                                        database.CommandText = "SELECT * FROM tblparamvalues WHERE objID = @objID";
                                        database.Parameters.AddWithValue("@objID", rdTableReader01["objID"].ToString());

                                        SQLiteDataReader oldParamReader = database.ExecuteReader();

                                        if (oldParamReader.HasRows == true)
                                        {
                                            while (oldParamReader.Read() == true)
                                            {
                                                string oldDate = "";
                                                string newDate = "";

                                                // The option gtl_dataimporter_change_parameter names
                                                // one parameter used as a change marker. If its
                                                // stored value equals the trimmed new value and the
                                                // new value is not empty, the object counts as
                                                // unchanged. Example: stored "v1" and new " v1 "
                                                // leave early with true. Nothing has been written at
                                                // that point.
                                                if (oldParamReader["name"].ToString() == cfg.GetConfigoptionAsString("gtl_dataimporter_change_parameter"))
                                                {
                                                    oldDate = oldParamReader["value"].ToString();
                                                    sharedMethods.logger("OldDate: " + oldDate);
                                                    foreach (KeyValuePair<string, string> pair in parameters)
                                                    {
                                                        if (pair.Key == cfg.GetConfigoptionAsString("gtl_dataimporter_change_parameter"))
                                                        {
                                                            newDate = pair.Value.Trim();
                                                            sharedMethods.logger("NewDate: " + newDate);
                                                        }
                                                    }
                                                    if (newDate == oldDate && !String.IsNullOrEmpty(newDate))
                                                    {
                                                        sharedMethods.logger("Object " + name + " didn't change since last update" + "\r\n");
                                                        oldParamReader.Close();
                                                        oldParamReader.Dispose();
                                                        rdTableReader01.Close();
                                                        rdTableReader01.Dispose();
                                                        return true;
                                                    }
                                                }
                                                // Stored rows are rebuilt as "name=value" strings so
                                                // they can be parsed the same way as the
                                                // srcDimValues column.
                                                oldPairs.Add(oldParamReader["name"].ToString() + "=" + oldParamReader["value"].ToString());
                                            }
                                        }
                                        oldParamReader.Close();
                                        oldParamReader.Dispose();
                                    }

                                    // Merges stored pairs with the new ones. Example: stored a=1
                                    // and b=2 with new a=5 give ";a=5;b=2;", so new values win and
                                    // stored keys absent from the new list are kept.
                                    newValues = this.changeParamDim(this.parameters, oldPairs.ToArray());

                                    // srcDimValues holds the ";k=v;" form written by
                                    // changeParamDim. The empty segments from the leading and
                                    // trailing ';' are dropped by the empty-key filter.
                                    string[] oldDimPairs = rdTableReader01["srcDimValues"].ToString().Split(';');
                                    newDimensions = this.changeParamDim(this.dimensions, oldDimPairs);
                                    objId = Convert.ToInt32(rdTableReader01["objID"].ToString());
                                }
                                rdTableReader01.Close();
                                rdTableReader01.Dispose();
                                // A name in several rows cannot be matched to one objID. The
                                // object is not saved and true is returned, so the caller still
                                // sees success.
                                if (loopcounter > 1)
                                {
                                    sharedMethods.logger("Object " + name + " is multiple times inside the table. It will not be saved to database.");
                                    if (!multiObjects.Contains(name))
                                    {
                                        multiObjects.Add(name);
                                    }
                                    multiO = true;
                                    return true;
                                }
                            }
                            else
                            {
                                rdTableReader01.Close();
                                rdTableReader01.Dispose();
                                objCommandDB.CommandText = "SELECT MAX(objID) FROM tblobjects";

                                // New ids are MAX(objID)+1 read inside the same transaction; an
                                // empty table gives NULL, so the first object gets id 1.
                                object maxId = objCommandDB.ExecuteScalar();
                                objId = (maxId is DBNull ? 0 : int.Parse(maxId.ToString())) + 1;

                                // sInsert is never executed. It serves only as the log text and as
                                // the marker, checked after the update, that a new row was
                                // inserted and the transaction must be committed.
                                sInsert = @"INSERT INTO tblobjects (name, objID) VALUES (""" + name.Replace(@"""", @"''") + @""", " + objId + ");";

                                objCommandDB.CommandText = "INSERT INTO tblobjects (name, objID) VALUES(@name, @objId);";
                                objCommandDB.Parameters.AddWithValue("@objId", objId);
                                objCommandDB.ExecuteNonQuery();

                                // With no stored values, the merge holds only the new pairs.
                                newValues = this.changeParamDim(parameters);
                                newDimensions = this.changeParamDim(dimensions);
                            }
                            // updater also fills queryParameters, so it must run before the
                            // parameter loop below.
                            query = this.updater(objId, newValues, newDimensions);

                            try
                            {
                                // updater returns exactly this text when no column was collected.
                                // Example: nothing assigned except name yields "UPDATE tblobjects
                                // SET ;", which is skipped and cleared so the commit check sees no
                                // query.
                                if (query != "UPDATE tblobjects SET ;")
                                {
                                    // Clearing drops the @name and @objId parameters left over
                                    // from the lookup and insert before the @col, @pk, @pv, @dk
                                    // and @dv values are bound.
                                    objCommandDB.Parameters.Clear();
                                    objCommandDB.CommandText = query;
                                    foreach (KeyValuePair<string, string> queryParameter in queryParameters)
                                    {
                                        objCommandDB.Parameters.AddWithValue(queryParameter.Key, queryParameter.Value);
                                    }
                                    // The command text can hold several statements (the UPDATE
                                    // followed by the INSERT OR REPLACE rows), all sent in this
                                    // one call.
                                    objCommandDB.ExecuteNonQuery();
                                }
                                else
                                {
                                    query = "";
                                }
                            }
                            catch (Exception ex)
                            {
                                sharedMethods.logger("ERROR: Data could not be saved to database!\r\n" + ex.ToString());
                                objConnectDB.Close();
                                objConnectDB.Dispose();
                                // Returning here leaves the transaction uncommitted; disposing it
                                // through its using block discards the insert and any partial
                                // writes.
                                return false;
                            }
                        }
                        // With no update and no insert, nothing in this transaction needs keeping,
                        // so it is disposed without a commit.
                        if (String.IsNullOrEmpty(query.Trim()) && String.IsNullOrEmpty(sInsert.Trim()))
                        {
                            sharedMethods.logger("There were no new values for the existing object " + name);
                            objSqlLiteTrans.Dispose();
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(sInsert.Trim()))
                            {
                                sharedMethods.logger(sInsert + "\r\n" + query);
                            }
                            else
                            {
                                sharedMethods.logger(query);
                            }
                            // The commit covers the new tblobjects row, the UPDATE and all
                            // tblparamvalues and tbldimvalues rows together.
                            objSqlLiteTrans.Commit();
                        }
                    }
                    objConnectDB.Close();
                    objConnectDB.Dispose();
                }
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Object " + String.Format("{0}", name) + " was not saved to database" + "\r\n" + String.Format("{0}", ex));
                return false;
            }
            sharedMethods.logger("Writing " + name + " to database successful");

            //for logging purpose
            sharedMethods.logger("Name: " + name + "\r\nPath: " + path + "\r\nObjectType: " + objType + "\r\nImage: " + image
                + "\r\nStatus: " + status + "\r\nInfo: " + info);
            foreach (KeyValuePair<string, string> title in titles)
            {
                sharedMethods.logger("title" + title.Key + " = " + title.Value);
            }
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                sharedMethods.logger("Parameter: " + parameter.Key + " = " + parameter.Value);
            }
            foreach (KeyValuePair<string, string> dimension in dimensions)
            {
                sharedMethods.logger("Dimension: " + dimension.Key + " = " + dimension.Value);
            }

            return true;
        }

        /// <summary>
        /// Scratch dictionary shared by both changeParamDim overloads. The parsing overload fills
        /// it with stored pairs, and the merging overload empties it before returning, so each
        /// merge starts empty.
        /// </summary>
        private Dictionary<string, string> KVP = new Dictionary<string, string>();

        /// <summary>
        /// Bound parameter values for the statement text built by updater. Names map to values, and
        /// the dictionary is cleared at the start of every updater call.
        /// </summary>
        private Dictionary<string, string> queryParameters = new Dictionary<string, string>();

        /// <summary>
        /// Wraps a column name in double quotes and doubles any inner quote. Example: title"x
        /// becomes "title""x", so keys from titles can form column names.
        /// </summary>
        private static string quoteIdentifier(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Parses "key=value" strings into KVP, trimming spaces, tabs and line breaks from both
        /// sides and skipping entries with an empty key. An entry without '=' or a repeated key
        /// throws inside the loop. The catch logs it, and the merge continues with the pairs read
        /// so far.
        /// </summary>
        private string changeParamDim(List<KeyValuePair<string, string>> pairs, string[] splitDBPairs)
        {
            try
            {
                var subArrayLineGroup =
            from subArray in splitDBPairs
            let subArrayLine = subArray.Split('=')
            where subArrayLine[0] != ""
            select subArrayLine;
                foreach (var subArrayLine in subArrayLineGroup)
                {
                    subArrayLine[1] = subArrayLine[1].Trim(' ', '\t', '\r', '\n');
                    subArrayLine[0] = subArrayLine[0].Trim(' ', '\t', '\r', '\n');
                    KVP.Add(subArrayLine[0].ToString(), subArrayLine[1].ToString());
                }
            }
            catch (Exception ex)
            {
                sharedMethods.logger("Linq-Array-Problem" + ex);
            }
            return this.changeParamDim(pairs);
        }

        /// <summary>
        /// Overwrites or adds each pair in KVP, then joins all entries in the dictionary's
        /// enumeration order as ";k=v;k=v;". Example: empty KVP with pairs a=1 and b=2 gives
        /// ";a=1;b=2;"; an empty list gives ";". Double quotes in the result become two single
        /// quotes.
        /// </summary>
        private string changeParamDim(List<KeyValuePair<string, string>> pairs)
        {
            string finalString = ";";
            foreach (KeyValuePair<string, string> pair in pairs)
            {
                if (KVP.ContainsKey(pair.Key))
                {
                    KVP[pair.Key] = pair.Value;
                }
                else
                {
                    KVP.Add(pair.Key, pair.Value);
                }
            }
            string stringToAdd = "";
            var iterableKVP =
                from kvps in KVP
                select kvps.Key + "=" + kvps.Value;
            foreach (string pair in iterableKVP)
            {
                stringToAdd = pair.ToString();
                finalString += stringToAdd + ";";
            }
            KVP.Clear();
            return finalString.Replace(@"""", @"''");
        }

        /// <summary>
        /// Builds the statement text for save. Public properties are visited by reflection, and any
        /// name not in the switch is ignored.
        /// </summary>
        private string updater(Int32 objID, string paraUpdate, string dimUpdate)
        {
            Dictionary<string, string> columnValues = new Dictionary<string, string>();
            var properties = typeof(tblObject).GetProperties();
            string finalString = "", whereString = "";
            queryParameters.Clear();
            foreach (PropertyInfo prop in properties)
            {
                switch (prop.Name.ToString())
                {
                    case "name":
                        if (this._name_changed)
                        {
                            // The update targets rows by name through @whereName, not by objID.
                            // The clause is appended only after the last SET column.
                            whereString = " WHERE name = @whereName";
                            queryParameters["@whereName"] = name.Replace(@"""", @"''");
                        }
                        break;
                    case "path":
                        if (this._path_changed)
                        {
                            columnValues.Add("path", path.Replace(@"""", @"''"));
                        }
                        break;
                    case "objType":
                        if (this._objType_changed)
                        {
                            columnValues.Add("objType", objType.ToString());
                        }
                        break;
                    case "status":
                        if (this._status_changed)
                        {
                            columnValues.Add("status", status.ToString());
                        }
                        break;
                    // The image column is handled in this case instead of under its own name, so a
                    // thumbnail created here, through the image setter, is included in the same
                    // update.
                    case "thumbnail":
                        try
                        {
                            if (!String.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_thumbnail_path")))
                            {
                                if (thumbnail != null && !String.IsNullOrEmpty(thumbnail[0]) && !String.IsNullOrEmpty(thumbnail[1]) && !String.IsNullOrEmpty(thumbnail[2]))
                                {
                                    sharedMethods.logger("## Creating thumbnail ##");
                                    Base64Parser stringBase64 = new Base64Parser();
                                    // For an "OR:" reference, the representation's twodthumbnail
                                    // attribute is fetched from the configured server's REST
                                    // visualization endpoint. When found, it replaces entry 1
                                    // before conversion.
                                    if (thumbnail[1].StartsWith("OR:"))
                                    {
                                        sharedMethods.logger("Trying to get thumbnail via Rest-Api");
                                        string restThumbnail = "";
                                        JsonSerializer jsons = new JsonSerializer();
                                        using (JsonTextReader rest = new JsonTextReader(new StreamReader(sharedMethods.webStream(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_server").Trim(' ', '\t', '\r', '\n') + "/servlet/rest/visualization/objects/" + thumbnail[1]).GetResponseStream())))
                                        {
                                            restThumbnail = jsons.Deserialize(rest).ToString();
                                            if (!restThumbnail.Contains("twodthumbnail"))
                                            {
                                                sharedMethods.logger("No thumbnail via rest in Windchill in object " + name);
                                                // continue moves straight to the next property, so
                                                // the image column is not added in this pass when
                                                // the response lacks a thumbnail.
                                                continue;
                                            }
                                            try
                                            {
                                                restThumbnail = (string)JObject.Parse(String.Format("{0}", restThumbnail))["attributes"]["representations"][0]["attributes"]["twodthumbnail"];
                                                if (!String.IsNullOrEmpty(restThumbnail))
                                                {
                                                    thumbnail[1] = restThumbnail;
                                                }
                                            }
                                            catch (Exception restEx)
                                            {
                                                sharedMethods.logger("ERROR:" + restEx.Message);
                                            }
                                        }
                                    }
                                    // thumbSaver runs only when stringConverter accepts the array.
                                    // An empty name means no file was written and image is left
                                    // unchanged.
                                    var picName = stringBase64.stringConverter(thumbnail) ? stringBase64.thumbSaver(thumbnail[0]) : "";
                                    if (picName != "")
                                    {
                                        image = picName;
                                        sharedMethods.logger("Thumbnail: " + image + " created");
                                    }
                                    else
                                    {
                                        sharedMethods.logger("\r\n" + "Thumbnails of " + thumbnail[0] + " need to be saved manually if exist" + "\r\n");
                                    }
                                }
                            };
                        }
                        catch (Exception ex)
                        {
                            sharedMethods.logger("\r\nERROR: The thumbnail of Object" + name + " could not be generated\r\n" + ex);
                        }
                        if (this._image_changed)
                        {
                            columnValues.Add("image", image.Replace(@"""", @"''"));
                        }
                        break;
                    case "info":
                        if (this._info_changed)
                        {
                            columnValues.Add("info", info.Replace(@"""", @"''"));
                        }
                        break;
                    // Each title with a non-empty value becomes its own column named "title" plus
                    // its key.
                    case "titles":
                        foreach (KeyValuePair<string, string> title in titles)
                        {
                            if (title.Value != "")
                            {
                                columnValues.Add("title" + title.Key, title.Value.Replace(@"""", @"''"));
                            }
                        }
                        break;
                    case "parameters":
                        if (parameters.Any())
                        {
                            columnValues.Add("srcParamValues", paraUpdate.Replace(@"""", @"''"));
                        }
                        break;
                    case "dimensions":
                        if (dimensions.Any())
                        {
                            columnValues.Add("srcDimValues", dimUpdate.Replace(@"""", @"''"));
                        }
                        break;
                }
            }
            if (parameters.Any() || dimensions.Any())
            {
                // srcValues joins both merged strings. The doubled separator at the seam is
                // collapsed, so ";a=1;" plus ";w=2;" gives ";a=1;w=2;".
                columnValues.Add("srcValues", (paraUpdate.Replace(@"""", @"''") + dimUpdate.Replace(@"""", @"''")).Replace(";;", ";"));
            }
            finalString = "UPDATE tblobjects SET ";
            Int32 i = 0;
            foreach (KeyValuePair<string, string> element in columnValues)
            {
                // Columns are bound as @col0, @col1 and so on, in dictionary order. Only the key
                // is placed in the SQL text, quoted by quoteIdentifier.
                string columnParam = "@col" + i;
                queryParameters[columnParam] = element.Value;
                if (i < columnValues.Count - 1)
                {
                    finalString += quoteIdentifier(element.Key) + " = " + columnParam + ", ";
                }
                else
                {
                    finalString += quoteIdentifier(element.Key) + " = " + columnParam + whereString;
                }
                i++;
            }
            finalString += ";";

            Int32 p = 0;
            // One INSERT OR REPLACE per parameter with its own @pk/@pv pair, with objID inlined as
            // an integer. Dimensions below follow the same pattern with @dk/@dv.
            foreach (KeyValuePair<string, string> pairP in parameters)
            {
                queryParameters["@pk" + p] = pairP.Key.Replace(@"""", @"''");
                queryParameters["@pv" + p] = pairP.Value.Replace(@"""", @"''");
                finalString += "INSERT OR REPLACE INTO tblparamvalues (objID, name, value) VALUES (" + objID + ", @pk" + p + ", @pv" + p + ");";
                p++;
            }

            Int32 d = 0;
            foreach (KeyValuePair<string, string> pairD in dimensions)
            {
                queryParameters["@dk" + d] = pairD.Key.Replace(@"""", @"''");
                queryParameters["@dv" + d] = pairD.Value.Replace(@"""", @"''");
                finalString += "INSERT OR REPLACE INTO tbldimvalues (objID, name, value) VALUES (" + objID + ", @dk" + d + ", @dv" + d + ");";
                d++;
            }
            return finalString;
        }
    }
}
