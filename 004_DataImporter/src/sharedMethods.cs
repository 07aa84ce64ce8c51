/*
 * Turns parsed import rows into tblObject lists, stores them per source file in one static table,
 * and later saves them to the database and sorts the source files into success or error folders.
 * generateObject must run for each file before saveFile; fileMove removes a file from that table,
 * which saveFile's index handling depends on. logger writes every message under a lock. Two
 * special inputs to logger rotate the log or migrate it to the configured log folder, and any
 * parent folders it creates are recorded in created so deleteTrack can remove the empty ones
 * afterwards. fileCreator fills in default folders and sleep time, and jsonXmler converts polled
 * JSON to XML before handing it to xmlParser.
 */
using System;
using System.Net;
using System.Linq;
using System.Xml;
using System.Data;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Data.SQLite;
using System.Reflection;

namespace DataImporter
{
    /// <summary>
    /// All state lives in static fields, so every instance that calls generateObject adds to the
    /// same pending table that the static saveFile drains.
    /// </summary>
    class sharedMethods
    {
        /// <summary>
        /// Pending objects keyed by source file path: generateObject fills it, and fileMove removes
        /// entries. Adding the same file path twice before it is drained throws ArgumentException.
        /// </summary>
        private static Dictionary<string, List<tblObject>> objSuccessFiles = new Dictionary<string, List<tblObject>>();
        /// <summary>
        /// Resolves to two levels above the entry assembly's folder, then data\log; for example, an
        /// exe in C:\app\software\bin gives C:\app\data\log. GetFullPath collapses the ".." parts.
        /// </summary>
        private static string logPath = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\log");//Get log path from this assembly!!!
        /// <summary>
        /// The same base is used for polling, success and error; fileCreator falls back to these
        /// when the configured folders are blank or look like files.
        /// </summary>
        private static string pollingPath = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\polling");
        private static string successPath = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\success");
        private static string errorPath = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\error");
        /// <summary>
        /// Folders this program created, including missing ancestors found by pathTracker.
        /// deleteTrack replaces this list with a sorted copy and removes every entry it tried to
        /// delete.
        /// </summary>
        private static List<string> created = new List<string>();
        /// <summary>
        /// Lock for logger. Monitor locks are reentrant, so logger calling itself on the same
        /// thread inside the lock does not block.
        /// </summary>
        private static object obj = new object();
        /// <summary>
        /// Log file names that pollingClear leaves in place and that the rotation and migration in
        /// logger copy around.
        /// </summary>
        private const string log = "log.txt";
        private const string oldLog = "oldLog.txt";


        /// <summary>
        /// Builds one tblObject per row; any bad key or value throws and aborts the whole file, so
        /// nothing is registered for it. It returns true after storing the list under filename.
        /// </summary>
        public bool generateObject(List<Dictionary<string, string>> dicList, string filename)
        {
            // Rows are counted before the loop; the reverse lookup adds keys to a row but never
            // adds rows.
            int listCount = dicList.Count;
            List<tblObject> lista = new List<tblObject>();
            for (int i = 0; i < dicList.Count; i++)
            {
                string b64file = "";
                tblObject obj = new tblObject();
                obj.parameters = new List<KeyValuePair<string, string>>();
                obj.dimensions = new List<KeyValuePair<string, string>>();
                //multilingual support
                obj.titles = new List<KeyValuePair<string, string>>();
                // Holds the name-based thumbnail label. It is only filled if the "name" key is
                // enumerated before "thumbnail" in this row's dictionary.
                string thumbn = "";

                //reverselookup
                try
                {
                    //do reverse lookup if reverse lookup is on
                    if (CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter") != "")
                    {
                        //try to find parameter defined by reverse lookup param
                        foreach (string key in dicList[i].Keys)
                        {
                            // Keys are compared case-insensitively with the configured value,
                            // prefix included; for example, config "P:SerialNo" matches column
                            // "p:serialno".
                            if (key.ToLower() == CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter").ToLower())
                            {
                                // A connection is opened only for the first matching key of a row,
                                // because the loop breaks after it.
                                using (SQLiteConnection con = new SQLiteConnection("URI=file:" + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_path"))) //Open DB and fill objDic
                                {
                                    con.Open();
                                    logger("\r\n### reverse lookup " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter") + " == " + dicList[i][key] + " ###\r\n");
                                    using (SQLiteCommand cmd = new SQLiteCommand(con))
                                    {
                                        cmd.CommandText = "SELECT objID FROM tblparamvalues WHERE name = @name AND value = @value";
                                        // The "p:" prefix is dropped so the value matches the
                                        // stored parameter name; for example, "p:SerialNo" looks
                                        // up name "SerialNo". A configured value shorter than two
                                        // characters makes Substring throw, and the catch below
                                        // logs it.
                                        if (CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter").ToLower().Substring(0, 2) == "p:")
                                        {
                                            //search for parameter defined by reverse lookup param
                                            cmd.Parameters.AddWithValue("@name", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter").Substring(2));
                                        }
                                        else
                                        {
                                            //search for name
                                            cmd.Parameters.AddWithValue("@name", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter"));
                                        }
                                        cmd.Parameters.AddWithValue("@value", dicList[i][key]);
                                        using SQLiteDataReader rdr = cmd.ExecuteReader();
                                        // The -1 sentinel survives only if the objID column does
                                        // not parse. When several objects share the value, only
                                        // the first returned row is used.
                                        int id = -1;
                                        if (rdr.HasRows)
                                        {
                                            rdr.Read();
                                            if (int.TryParse(rdr["objID"].ToString(), out id))
                                            {
                                                if (id != -1)
                                                {
                                                    using (SQLiteCommand cmd2 = new SQLiteCommand(con))
                                                    {
                                                        // Translates the found objID into the object name
                                                        // that becomes the row's "name" entry.
                                                        cmd2.CommandText = "SELECT name FROM tblobjects WHERE objID = " + id;
                                                        using SQLiteDataReader rdr2 = cmd2.ExecuteReader();
                                                        if (rdr2.HasRows)
                                                        {
                                                            rdr2.Read();
                                                            // This adds a lowercase "name" key, which the switch
                                                            // below then treats like a supplied name. If the row
                                                            // already has exactly "name", Add throws, the catch
                                                            // logs a reverse-lookup failure, and the original
                                                            // name is kept.
                                                            dicList[i].Add("name", rdr2["name"].ToString());
                                                            logger("### found object with name = " + rdr2["name"].ToString() + " ###\r\n");
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    con.Close();
                                    // Leaves the key loop right after the row dictionary may have
                                    // been changed by the Add above. Moving to the next key of a
                                    // modified dictionary would throw InvalidOperationException.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Lookup failures are only logged; the row is still converted with the keys it
                    // has.
                    logger("\r\n### failure while reverse lookup ###\r\n");
                    logger(e.ToString());
                }

                // Each key is matched by its lowercase form. A key that fits no case reaches the
                // throw at the end of the default branch and aborts the file.
                foreach (string key in dicList[i].Keys)
                {
                    switch (key.ToLower())
                    {
                        case "name":
                            if (!string.IsNullOrWhiteSpace(dicList[i][key]))
                            {
                                string name;
                                try
                                {
                                    obj.name = dicList[i][key];
                                    // Lowercases only the extension and builds the thumbnail label
                                    // from base name and extension. For example, "Pump.STEP" gives
                                    // name "Pump.step" and label "Pump_step". A name ending in a
                                    // bare dot has no extension and is used unchanged.
                                    if (Path.HasExtension(obj.name))
                                    {
                                        obj.name = Path.GetFileNameWithoutExtension(obj.name) + Path.GetExtension(obj.name.ToLower());
                                        name = Path.GetFileNameWithoutExtension(obj.name) + "_" + (Path.GetExtension(obj.name)).Trim(new char[] { '.' });
                                    }
                                    else//case when name contains . but has no extenstion
                                    {
                                        name = obj.name;
                                    }
                                    thumbn = name;
                                }
                                catch
                                {
                                    // Any exception from the path helpers is rethrown with the
                                    // file and the zero-based row index.
                                    throw new Exception("\nERROR: " + filename + ", Line " + i + ":\n" + dicList[i][key] + "\nKey \"name\" could not be set.");
                                }
                            }
                            else
                            {
                                // A present but blank name aborts the file. A row without any name
                                // key never reaches this check.
                                throw new Exception("\nERROR: Filename " + filename + ", Line " + i + ":\n" + dicList[i][key] + "\nKey \"name\" has to be set. It must not be empty!");
                            }
                            break;
                        case "path":
                            obj.path = dicList[i][key];
                            break;
                        case "objtype":
                            // A blank objtype leaves the default value. Non-numeric text raises
                            // FormatException, and text beyond the int range raises
                            // OverflowException; both are rewrapped below.
                            if (!string.IsNullOrWhiteSpace(dicList[i][key]))
                            {
                                try
                                {
                                    obj.objType = Convert.ToInt32(dicList[i][key]);
                                }
                                catch (Exception)
                                {
                                    throw new Exception("\nERROR: Filename " + filename + ", Line " + i + ":\n" + dicList[i][key] + "\r\n The given value \"" + dicList[i][key] + "\" is not an int\n");
                                }
                            }
                            break;
                        case "image":
                            // The supplied image value is discarded and the column is always set
                            // to an empty string.
                            obj.image = "";//Actually a db string column
                            break;
                        case "status":
                            if (!string.IsNullOrWhiteSpace(dicList[i][key]))
                            {
                                try
                                {
                                    obj.status = Convert.ToInt32(dicList[i][key]);
                                }
                                catch (Exception)
                                {
                                    throw new Exception("\nERROR: Filename " + filename + ", Line " + i + ":\n" + dicList[i][key] + "\nThe given value \"" + dicList[i][key] + "\" is not an int\n");
                                }
                            }
                            break;
                        case "info":
                            obj.info = dicList[i][key];
                            break;
                        case "thumbnail":
                            try
                            {
                                if (!string.IsNullOrWhiteSpace(dicList[i][key]))
                                {
                                    // Converts the URL-safe base64 alphabet to the standard one;
                                    // for example, "ab-_" becomes "ab+/". Values starting with
                                    // "OR:" are passed through as given.
                                    if (!dicList[i][key].StartsWith("OR:"))
                                    {
                                        b64file = dicList[i][key].Replace("-", "+").Replace("_", "/");
                                    }
                                    else
                                    {
                                        b64file = dicList[i][key];
                                    }
                                }
                                else
                                {
                                    b64file = "";
                                    // The "name" lookup here is case-sensitive, so a row without
                                    // that exact key throws KeyNotFoundException, which the catch
                                    // below turns into a thumbnail error.
                                    logger("Object " + dicList[i]["name"] + " does not contain valid thumbnail data");
                                }

                                // Thumbnail tuple: label from the name, base64 data (possibly
                                // empty), source file.
                                obj.thumbnail = new string[] { thumbn, b64file, filename };
                            }
                            catch (Exception e)
                            {
                                throw new Exception("\nERROR: Could not create thumbnail of object" + dicList[i]["name"] + "\r\n" + e);
                            }
                            break;
                        default:
                            // Keys shorter than two characters make Substring throw
                            // ArgumentOutOfRangeException instead of reaching the unexpected-key
                            // message.
                            switch (key.Substring(0, 2).ToLower())
                            {
                                case "p:":
                                    // The prefix test ignores case and the prefix is stripped; for
                                    // example, "P:Weight" becomes ("Weight", value). Lists allow
                                    // repeated names.
                                    KeyValuePair<string, string> param = new KeyValuePair<string, string>(key.Substring(2), dicList[i][key]);
                                    obj.parameters.Add(param);
                                    // continue inside the inner switch moves on to the next key of
                                    // the foreach and skips the throw below. The inner break only
                                    // leaves the inner switch.
                                    continue;
                                case "d:":
                                    KeyValuePair<string, string> dim = new KeyValuePair<string, string>(key.Substring(2), dicList[i][key]);
                                    obj.dimensions.Add(dim);
                                    continue;
                                default:
                                    // This prefix test is case-sensitive. Keys of two to five
                                    // characters that are not p: or d: make Substring(0, 6) throw
                                    // before the unexpected-key message.
                                    if (key.Substring(0, 6) == "title_")
                                    {
                                        // Substring(5) keeps the underscore; for example,
                                        // "title_en" is stored as "_en".
                                        KeyValuePair<string, string> title = new KeyValuePair<string, string>(key.Substring(5), dicList[i][key]);
                                        obj.titles.Add(title);
                                        continue;
                                    }
                                    break;
                            }
                            throw new Exception("\nERROR: Unexpected Key: \"" + key + "\" in \"" + filename + "\"");
                    }
                }
                lista.Add(obj);
            }
            // Registers the file's objects for saveFile.
            if (lista.Count == listCount)
            {
                objSuccessFiles.Add(filename, lista);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Saves every pending object file by file. A file with a failing save, or one flagged
        /// through tblObject.multiO, goes to the error folder. The remaining files go to success,
        /// and the database's .date file is rewritten. It returns false only if that final stage
        /// throws.
        /// </summary>
        public static bool saveFile()
        {
            logger("\r\n####Database Operations####");
            // Keys.ToList() is rebuilt on each access because fileMove removes the current file.
            // After i--, the loop's i++ revisits the same index, which now holds the next file.
            // For example, with files A, B, C and B failing, i goes 1, 0, 1 and then processes C.
            for (int i = 0; i < objSuccessFiles.Keys.ToList().Count; i++)
            {
                for (int j = 0; j < objSuccessFiles[objSuccessFiles.Keys.ToList()[i]].Count; j++)
                {
                    if (!objSuccessFiles[objSuccessFiles.Keys.ToList()[i]][j].save())
                    {
                        logger("ERROR: Object " + string.Format("{0}", objSuccessFiles[objSuccessFiles.Keys.ToList()[i]][j].name) +
                            " in file " + string.Format("{0}", Path.GetFileName(objSuccessFiles.Keys.ToList()[i])) + " could not be saved to database." +
                            "\r\nEvery Object in this file before that, was already transferred to database");
                        fileMove(objSuccessFiles.Keys.ToList()[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                        // The flag is cleared so the duplicate check below does not act on index
                        // i, which no longer refers to the moved file.
                        tblObject.multiO = false;
                        i--;//Check again at the new position of the moved element
                        break;
                    }
                }
                // Even when every save returned true, a raised multiO flag sends the whole file to
                // error.
                if (tblObject.multiO)//Couldnt be saved to directory because at least 1 object was multiple times in the database//signals a time update should not take place
                {
                    logger("WARNING: At least one object in file " + objSuccessFiles.Keys.ToList()[i] + " was found multiple times in the target database. The file was moved to folder \"error\"");
                    tblObject.multiO = false;
                    fileMove(objSuccessFiles.Keys.ToList()[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                    i--;//Check again at the new position of the moved element
                }
            }
            try//can cause another catch loop
            {
                // The .date file is only rewritten when at least one file survived to be moved to
                // success.
                if (objSuccessFiles.Keys.Any())
                {
                    foreach (string file in objSuccessFiles.Keys.ToList())
                    {
                        // The snapshot from ToList is needed because each fileMove removes its key
                        // from the dictionary being enumerated; afterwards the pending table is
                        // empty.
                        fileMove(file, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_success_dir"));
                    }
                    // Writes the current local time, in the current culture's format, to the
                    // database path plus ".date"; for example, objects.sqlite gives
                    // objects.sqlite.date.
                    using (StreamWriter Textw = File.CreateText(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_path") + ".date"))
                    {
                        Textw.WriteLine(DateTime.Now);
                        Textw.Close();
                        Textw.Dispose();
                    }
                    logger(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_path") + ".date has been updated");
                }

                foreach (string item in tblObject.multiObjects)
                {
                    logger("WARNING: Object " + item + " is multiple times in the database and was not updated.");
                }
                // Cleared after reporting so names from this run are not reported again on the
                // next one.
                tblObject.multiObjects.Clear();

                if (created.Any())
                {
                    // Removes empty folders created while moving logs. The shared created list
                    // itself is passed in and replaced inside deleteTrack.
                    deleteTrack(created);
                }
                return true;
            }
            catch (Exception e)
            {
                logger("ERROR: Files could not be saved\r\n" + string.Format("{0}", e));
                return false;
            }
        }

        //DataImporter provides a list of all files and later a list with all subfiles it created
        private static void deleteTrack(List<string> _track)
        {
            // Collects empty first-level subfolders of tracked folders, since the list itself only
            // holds paths this program created directly.
            List<string> deepPaths = new List<string>();//All subfiles while created-list only accounts for files created in paths based on a list-entry
            //delete all files (not folders) created by the program
            //all folders
            foreach (string item in _track)
            {
                // Only tracked folders with no files anywhere beneath them are searched, and only
                // one level down.
                if (Directory.Exists(item) && !Directory.GetFiles(item, "*", SearchOption.AllDirectories).Any())
                {
                    //all folders in a folder sorted by end of string (that means, folders lower in hierarchy first)
                    foreach (string item2 in Directory.GetDirectories(item))
                    {
                        if (!Directory.GetFiles(item2, "*", SearchOption.AllDirectories).Any())//Log.txt not yet deleted
                        {
                            deepPaths.Add(item2);
                        }
                    }
                }
            }
            foreach (string path in deepPaths)
            {
                if (!_track.Contains(path))
                {
                    _track.Add(path);
                }
            }
            //Reorder list
            _track = _track.OrderBy(f => (f.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar })).Length).ToList();
            // Keeps the section header from being written more than once per cleanup.
            bool cleanupstart = true;
            // This clears the old list object, which may be the very list passed in; _track
            // already refers to the new sorted copy, so the copy is unaffected.
            created.Clear();
            created = _track;
            // The list is sorted by segment count ascending, so walking backwards removes deeper
            // folders first; for example, C:\a\b\c before C:\a. The non-recursive delete needs
            // children removed first.
            for (int i = _track.Count() - 1; i >= 0; i--)
            {
                // Existence is rechecked because an earlier deletion in this loop or outside
                // changes may have removed the folder.
                if (Directory.Exists(_track[i]) && !Directory.GetFiles(_track[i], "*", SearchOption.AllDirectories).Any())
                {
                    if (cleanupstart)
                    {
                        logger("####Deleting empty folders created by DataImporter when log-File was moved:####\r\n");
                        cleanupstart = false;
                    }

                    try
                    {
                        deleter(_track[i]);
                    }
                    catch (Exception e)
                    {
                        logger("ERROR: Could not delete temporary log-directory " + _track[i] + "\r\n" + e);
                    }
                    // The entry is dropped whether or not deletion worked, because deleter logs
                    // its own failures.
                    created.Remove(_track[i]);
                }
            }
        }

        /// <summary>
        /// Chooses file or folder deletion from whether the path has an extension, not from what
        /// exists on disk. A folder named "v1.2" takes the file branch, and an extensionless file
        /// takes the folder branch. Every error is logged here rather than thrown.
        /// </summary>
        public static void deleter(string path)
        {
            //DeleteFile
            if (Path.HasExtension(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch(Exception e)
                {
                    logger("ERROR: Could not delete file " + Path.GetFileName(path) +
                        "DataImporter might have tried to move or delete it and has no access to the containing folder. Make sure it exists and grant the necessary I/O-permissions!\r\n" + e);
                }
            }
            //DeleteFolder
            else
            {
                try
                {
                    // fileProtector returns true for paths that are not in the protected list,
                    // which means the path may be deleted.
                    if (fileProtector(path)) //No possible deletion of prvided data, like folder polling polling example...
                    {
                        // Non-recursive delete, so a folder that still has content throws
                        // IOException, which the catch below logs.
                        Directory.Delete(path, false);
                        logger("Deleted empty folder: " + path);
                    }
                    else
                    {
                        logger("ERROR: DataImporter tried to delete " + path + ". This only happens due to bad configuration. Check your CFG-File and CFG-Adjustments. You may define new folders, but must not delete the original folders(log/polling/success/error)!");
                    }
                }
                catch (Exception e)
                {
                    logger("ERROR: Failed to delete folder " + path + " while trying to clean up temporary folders due to bad configuration.\r\n" + e);
                }
            }
        }

        /// <summary>
        /// Copies the file into folder under a tick-count prefix, then deletes the original. A copy
        /// failure is logged, rethrown to the outer catch and logged again, and the original stays
        /// in place. In every case the file is dropped from the pending table.
        /// </summary>
        public static void fileMove(string file, string folder)
        {
            try
            {
                try
                {
                    // The tick prefix, as in "<ticks>_items.xml", keeps repeated uploads of one
                    // name apart. Copy does not overwrite, so an existing target throws.
                    File.Copy(file, Path.Combine(folder, DateTime.Now.Ticks + "_" + Path.GetFileName(file)));
                }
                catch (Exception e)
                {
                    logger("ERROR: Could not move file " + Path.GetFileName(file) + "from " +
                        CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir") +
                        " to folder " + folder + "\r\n" + e);
                    throw;
                }

                try
                {
                    deleter(file);
                }
                catch (Exception e)
                {
                    logger("ERROR: Could not delete file " + file + " after moving it to " + folder + "\r\n" + e);
                }
            }
            catch (Exception e)
            {
                logger("ERROR: Could not move or delete file " + Path.GetFileName(file) + "to\r\n" + folder +
                    "\\make sure the folder exists an DataImporter is granted I/O-permissions!\r\n" + e);
            }
            //LIST: All files are located in folder "polling" or it"s subfolders. So no need to filter any files.
            if (objSuccessFiles.Keys.Contains(file))
            {
                objSuccessFiles.Remove(file);
            }
        }

        /// <summary>
        /// Moves every top-level file in polling except the two log files to the error folder and
        /// deletes direct subfolders that are completely empty. Files in subfolders are left
        /// untouched.
        /// </summary>
        public static void pollingClear()
        {
            foreach (var item in Directory.GetFiles(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")))
            {
                if (Path.GetFileName(item) != log && Path.GetFileName(item) != oldLog)
                {
                    fileMove(item, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                    logger("\r\nWARNING: File " + string.Format("{0}", Path.GetFileName(item)) + " was left in polling and was moved to error folder");
                }
                else//Logfile has to stay for file transaction and only in this case does not have to be created for DataImporter to start normally
                {
                    logger("\r\nWARNING: File " + string.Format("{0}", Path.GetFileName(item)) + " was left in polling");
                }
            }
            foreach (string directory in Directory.GetDirectories(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")))//Clean folders left in polling
            {
                // Only folders without direct files or subfolders are removed; deleter refuses
                // protected paths.
                if (Directory.GetFiles(directory).Length == 0 && Directory.GetDirectories(directory).Length == 0)
                {
                    try
                    {
                        deleter(directory);
                    }
                    catch (Exception e)
                    {
                        logger("ERROR: Could not delete directory " + directory + " from polling\r\n" + e);
                    }
                }
                //No else-branch. Leave folders with paths in polling. Some systems might use this to organize. 
                //If an File is physically wrong it is moved to the error-directory anyway.
                //Files left in polling are not processed.
            }
        }

        /// <summary>
        /// Own logger for all msgs except dataimports
        /// </summary>
        /// <param name="logtext"> "-" == refresh; "" == move logs to cfg directory</param>
        /// <returns></returns>
        public static bool logger(string logtext)
        {
            // Every branch runs under the lock, including recursive calls for error messages,
            // which re-enter it on the same thread.
            lock(sharedMethods.obj)//start of lock
            {
                // Rotation: a missing log folder is created with its missing parents tracked.
                // Otherwise log.txt is copied to oldLog.txt and deleted; then a fresh log.txt is
                // started.
                if (logtext == "-")//refresh
                {
                    try
                    {
                        if (!Directory.Exists(string.Format("{0}", logPath)))
                        {
                            pathTracker(logPath);
                            Directory.CreateDirectory(string.Format("{0}", logPath));
                            created.Add(logPath);
                        }
                        else
                            logData(logPath);
                    }
                    catch (Exception e)
                    {
                        logger(string.Format("{0}", e));
                    }
                    // CreateText truncates, so after rotation the log holds only the timestamp
                    // line.
                    using (StreamWriter Textw = File.CreateText(logPath + @"\" + log))//clear logfile
                    {
                        Textw.WriteLine(DateTime.Now.ToString());
                        Textw.Flush();
                    }
                    return true;
                }
                else if (logtext == "")//setnewpath
                {
                    // Migration runs only when the configured folder differs as a string from the
                    // current one and is not blank. Two spellings of the same folder count as
                    // different.
                    if (logPath != CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"))
                    {
                        if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir")))
                        {
                            try
                            {
                                // A missing target gets its ancestors recorded and is created. If
                                // creating it fails, the configuration is pointed back at the
                                // current log path.
                                if (!Directory.Exists(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"))))
                                {
                                    try
                                    {
                                        pathTracker(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"));
                                        Directory.CreateDirectory(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"));
                                        created.Add(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"));
                                    }
                                    catch (Exception e)
                                    {
                                        CfgParser.getInstance().setConfigoption("gtl_dataimporter_log_dir", logPath);
                                        logger("ERROR: Path\r\n" + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir") + " is invalid. Log is saved here:\r\n" + logPath + "\r\n" + e);
                                    }
                                }
                                else
                                {
                                    // When both folders already hold an oldLog.txt, the current
                                    // one is kept as "<ticks>_secondOldLog.txt" before the copy
                                    // loop below overwrites the target's copy.
                                    if (File.Exists(Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"), oldLog)) && File.Exists(Path.Combine(logPath, oldLog)))//Save for multiple migrations with the newer log (what is log is secondOldLog)
                                    {
                                        File.Copy(Path.Combine(logPath, oldLog), Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"), DateTime.Now.Ticks + "_secondOldLog.txt"), true);
                                    }
                                    // Rotates the target's existing log.txt to oldLog.txt before
                                    // the current files are copied in.
                                    logData(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"));//Current log has been saved as oldLog
                                }
                                // Only log.txt and oldLog.txt move; other files stay in the old
                                // folder.
                                foreach (var item in Directory.GetFiles(logPath))
                                {
                                    if (Path.GetFileName(item) == log || Path.GetFileName(item) == oldLog)//Only migrate multiple log-Files. Let empty org log stay as it is to lose more or less empty new created Files.
                                    {
                                        File.Copy(item, Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"), Path.GetFileName(item)), true);//Move current log and old log files   
                                        // logPath switches as soon as the first file is copied, so
                                        // deleter's own log messages already go to the new folder.
                                        logPath = CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir");
                                        try
                                        {
                                            try
                                            {
                                                deleter(item);
                                            }
                                            catch (Exception e)
                                            {
                                                logger("ERROR: Could not delete file " + Path.GetFileName(item) + " after moving it to " + logPath + "\r\n" + e);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            logger("ERROR: Could not delete generic logfile after migration to target folder\r\n" + string.Format("{0}", e));
                                        }
                                    }
                                }
                                // Also set when no log file was found, so later writes go to the
                                // configured folder.
                                logPath = CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir");
                            }
                            catch (Exception e)
                            {
                                logger("Path: " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir") + "\r\ndoes not exist or the program is not allowed to write there!\r\n" + e);
                            }
                            // Written even after a failure above, when it reports the configured
                            // value as it then stands.
                            logger("\r\n####Log path moved####\r\nNew log path: " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_log_dir"));
                        }
                    }
                }
                else//write
                {
                    // Ordinary message: one line is appended to log.txt in the current log folder.
                    // AppendText creates the file but not a missing folder.
                    using (StreamWriter Textw = File.AppendText(Path.Combine(logPath, log)))
                    {
                        Textw.WriteLine(logtext);
                        Textw.Flush();
                    }
                }
                return true;
            }//end of lock
        }

        //Create hole hierarchy a new created directory needs for creation to be undone with the directory itself
        private static void pathTracker(string _path)
        {
            // Climbs from _path by cutting off the last segment while the parent is missing,
            // adding each missing ancestor deepest first. For example, C:\a\b\c with only C:\
            // present adds C:\a\b, then C:\a. The path itself is added by the caller after
            // creating it. A path with no separator makes Remove(-1) throw.
            while (!Directory.Exists(_path.Remove(_path.LastIndexOf(Path.DirectorySeparatorChar))) && _path.Remove(_path.LastIndexOf(Path.DirectorySeparatorChar)) != null)//Check directory Hierarchy
            {
                _path = _path.Remove(_path.LastIndexOf(Path.DirectorySeparatorChar));
                created.Add(_path);
            }
        }

        private static void logData(string _logPath)
        {
            // Keeps exactly one previous log: log.txt overwrites oldLog.txt and is then deleted.
            if (File.Exists(Path.Combine(_logPath, log)))
            {
                try
                {
                    File.Copy(Path.Combine(_logPath, log), Path.Combine(_logPath, oldLog), true);
                    deleter(Path.Combine(_logPath, log));
                }
                catch (Exception e)
                {
                    logger("ERROR: Could not rename last logfile\r\n" + string.Format("{0}", e));
                }
            }
        }

        public static HttpWebResponse webStream(string _url)
        {
            var url = (HttpWebRequest)WebRequest.Create(_url);
            url.UseDefaultCredentials = true;
            // PreAuthenticate sends credentials on later requests to the same URI once
            // authentication has succeeded.
            url.PreAuthenticate = true;
            // Assigning Credentials after UseDefaultCredentials replaces the default credentials
            // that setter assigned, so the configured login is what gets sent.
            url.Credentials = new NetworkCredential(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_login_name"), CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_login_password"));
            // GetResponse throws WebException for error status codes. The caller owns the returned
            // response and must dispose it.
            return (HttpWebResponse)url.GetResponse();
        }

        //provides file based jsonXml handling for DataImporterREST.cs
        public static bool jsonXmler(bool api, string origin)
        {
            // Files converted successfully are collected here and moved to success only after all
            // of them converted.
            List<string> jsonList = new List<string>();
            try
            {
                string json = "";
                // Searches polling recursively, but each XML is written to the top level of
                // polling under the JSON file's base name.
                foreach (string file in Directory.GetFiles(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), "*.json", SearchOption.AllDirectories))
                {
                    if (api)
                    {
                        // Wraps the content in a single "root" property so DeserializeXmlNode has
                        // one root element. With api set, {"name":"A"} becomes
                        // {"root":[{"element":{"name":"A"}}]}. Every backslash is then doubled.
                        json = ("{\"root\":[{\"element\":" + File.ReadAllText(file).Trim(new char[] { ' ', '\t', '\r', '\n' }) + "}]}").Replace("\\", "\\\\"); //cause JSON only transfers 1 instance whereby XML transforms may have more than one root node.Need to sum up these nodes in one root node
                    }
                    else
                    {
                        json = ("{\"root\":" + File.ReadAllText(file).Trim(new char[] { ' ', '\t', '\r', '\n' }) + "}").Replace("\\", "\\\\"); //cause JSON only transfers 1 instance whereby XML transforms may have more than one root node.Need to sum up these nodes in one root node
                    }
                    
                    //Needed because even VERIFIED sessionweb works with ' instead of " and without it there'd be problems with the xml pattern
                    json = json.Replace("\\\"", "''");
                    try
                    {
                        // Added before conversion and removed again if conversion fails.
                        jsonList.Add(file);
                        XmlDocument xml = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(json);
                        // Adds a 1.0 / utf-8 / standalone="no" declaration at the top of the
                        // generated document.
                        XmlDeclaration xmlDeclaration = xml.CreateXmlDeclaration("1.0", "utf-8", "no"); //xml Head
                        xml.InsertBefore(xmlDeclaration, xml.DocumentElement);

                        xml.Save(Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), Path.GetFileNameWithoutExtension(file) + ".xml"));
                    }
                    catch (Exception e)
                    {
                        jsonList.Remove(file);
                        // The failing file goes to error and the throw reaches the outer catch.
                        // Remaining JSON files are not converted, files already converted stay in
                        // polling, handleXml is not called, and false is returned.
                        fileMove(file, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                        throw new Exception("ERROR: " + file + "could not be converted to .XML\r\n" + e);
                    }
                }
                foreach (var item in jsonList)
                {
                    fileMove(item, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_success_dir"));
                }

                // Same one-level cleanup of empty polling subfolders as pollingClear.
                foreach (string subpath in Directory.GetDirectories(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")))//Clean polling
                {
                    if (Directory.GetFiles(subpath).Length == 0 && Directory.GetDirectories(subpath).Length == 0)
                    {
                        try
                        {
                            deleter(subpath);
                        }
                        catch (Exception e)
                        {
                            logger("ERROR: Could not delete directory " + subpath + " after processing JSON-Files\r\n" + e);
                        }
                    }
                }
                xmlParser XInstance = new xmlParser();
                try
                {
                    // The XML left in polling is processed by xmlParser, and its boolean result is
                    // passed straight to the caller.
                    return XInstance.handleXml(origin.Trim(new char[] { ' ', '\t', '\r', '\n' })); //return Bool for Http-Status 
                }
                catch (Exception e)
                {
                    logger(string.Format("\\r\\n{0}", e));
                    return false;
                }

            }
            catch (Exception e)
            {
                logger("ERROR: jsonFile from Rest-API could not be converted\r\n{0}" + e);
                return false;
            }

        }

        //provide configversion for DataImporterREST.cs
        public static string dbVerChecker()
        {
            // Returns the version from the last row read, or "" when the table is empty.
            // Connection or query errors are not caught and reach the caller.
            string version = "";
            using (SQLiteConnection con = new SQLiteConnection("URI=file:" + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_path")))
            {
                con.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(con))
                {
                    cmd.CommandText = "SELECT version FROM version".Trim(new char[] { ' ', '\t' });
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            version = rdr["version"].ToString();
                        }
                    }
                    rdr.Close();
                    rdr.Dispose();
                }
                con.Close();
                con.Dispose();
            }
            return version;
        }

        /// <summary>
        /// Ensures the polling, success and error folders exist and that sleep time parses as an
        /// int, replacing bad values with defaults. It returns true only when nothing had to be
        /// substituted.
        /// </summary>
        public static bool fileCreator()
        {
            string[] paths = { CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_success_dir"), CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir") };
            // Starts true and turns false on the first substitution, which also prints the section
            // header only once.
            bool substitute = true;
            for (int i = 0; i < paths.Count(); i++)
            {
                try
                {
                    // string.Format("{0}", null) yields "", so an unset option counts as blank. A
                    // value with an extension, such as C:\in.txt, counts as a file rather than a
                    // folder.
                    if (string.IsNullOrWhiteSpace(string.Format("{0}", paths[i])) || Path.HasExtension(string.Format("{0}", paths[i])))//Sometimes dirs were configured to path to drive root even though they should be all the same level
                    {
                        if (substitute)
                        {
                            logger("\r\n####Substitutes for not or bad defined configurations####\r\n");
                        }

                        switch (i)//Needed to hard define substitutes
                        {
                            case 0:
                                CfgParser.getInstance().setConfigoption("gtl_dataimporter_polling_dir", pollingPath);
                                paths[i] = pollingPath;
                                logger("Substitute polling: " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"));
                                substitute = false;
                                break;
                            case 1:
                                CfgParser.getInstance().setConfigoption("gtl_dataimporter_success_dir", successPath);
                                paths[i] = successPath;
                                logger("Substitue success: " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_success_dir"));
                                substitute = false;
                                break;
                            case 2:
                                CfgParser.getInstance().setConfigoption("gtl_dataimporter_error_dir", errorPath);
                                paths[i] = errorPath;
                                logger("Substitue error: " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                                substitute = false;
                                break;
                        }
                        substitute = false;
                    }
                    // Runs for configured and substituted paths alike; errors are logged per
                    // folder and the loop continues.
                    if (!Directory.Exists(string.Format("{0}", paths[i])))
                    {
                        Directory.CreateDirectory(string.Format("{0}", paths[i]));
                    }
                }
                catch (Exception e)
                {
                    logger("ERROR: Could not create folder: " + paths[i] + ". \r\nMake sure you have writing permission at your chosen or at standard path\r\n" + e);
                }
            }

            int sleeptime;
            // TryParse fails on blank, non-numeric or out-of-range text; the default is stored
            // back as the string "2000".
            if (!Int32.TryParse(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_sleeptime_int"), out sleeptime))
            {
                CfgParser.getInstance().setConfigoption("gtl_dataimporter_sleeptime_int", "2000");
                if (substitute)
                {
                    logger("\r\n####Substitutes for not defined or badly defined configurations####\r\n");
                    substitute = false;
                }
                logger("Sleeptime was badly configured.\r\nSubstitue sleeptime: " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_sleeptime_int"));
            }
            return substitute;
        }

        /// <summary>
        /// Returns false when path exactly equals one of the install or data folders or a
        /// configured polling, success or error folder. The comparison is ordinal and
        /// case-sensitive, so different casing or a trailing separator does not match.
        /// </summary>
        public static bool fileProtector(string path)
        {
            string[] protVal =
            { @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\software"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\software\\bin"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\software\\conf"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\software\\PollingExamples"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\polling"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\error"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\log"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\..\\..\\data\\success"),
              @Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)),
              CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"),
              CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_success_dir"),
              CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir")
            };

            bool protector = true;

            foreach (string item in protVal)
            {
                if (path.Equals(item))
                {
                    protector = false;
                }
            }
            return protector;
        }
    }
}
