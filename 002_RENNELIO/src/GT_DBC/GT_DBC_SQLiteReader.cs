using RENNELIO.UI;
using System;
using System.Linq;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Reflection;
using System.Xml;

namespace GT_DBC
{
    /// <summary>
    /// Reads type and version from a database file and runs catalogue SQL against it.
    /// </summary>
    public static class GT_DBC_SQLiteReader
    {


        /// <summary>
        /// SQlite Reader for all DBs. Can be changed for every database.
        /// Edit if needed!!
        /// </summary>
        /// <param name="dbPath"></param>
        /// <returns></returns>
        /// 
        public static RENNELIO.UI.GTStartPage.Tables readDb(RENNELIO.UI.GTStartPage.Tables _obj)
        {
            // Only pairs of backslashes are doubled, e.g. a leading \\ becomes \\\\; single
            // separators stay unchanged.
            var dbP = (_obj.path).Replace(@"\\",@"\\\\");


            
            try
            {

                using (var connection = new SQLiteConnection(@"URI=file:" + dbP))
                {


                    connection.Open();

                    using (var transaction = connection.BeginTransaction())
                    {


                        using (var command = new SQLiteCommand(connection))
                        {

                            

                            //Check if table "version" exists
                            command.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table' AND name='version'";
                            // A result of 0 means the file has no table named version.
                            int exists = int.Parse(command.ExecuteScalar().ToString());



                            if (exists > 0)
                            {

                                //counting lines in version table
                                command.CommandText = @"SELECT count(version) FROM version"; //counting each line
                                int fLineCnt = 0;
                                fLineCnt = Convert.ToInt32(command.ExecuteScalar());

                                command.CommandText = @"SELECT * FROM version";//counting fields in version table

                                //creating data reader
                                SQLiteDataReader reader = command.ExecuteReader();

                                int cnt = reader.FieldCount;

                                // Until the table shape is confirmed, currentVersion holds the
                                // column count and newVersion the row count; they stay so if the
                                // shape check fails.
                                _obj.currentVersion = cnt.ToString();
                                _obj.newVersion = fLineCnt.ToString();

                                // Only a version table of exactly two columns and one row is read,
                                // so the loop body runs once.
                                if (cnt == 2 && fLineCnt == 1 && reader.HasRows)              // check version table line and fields
                                {
                                    while (reader.Read())
                                    {


                                        // save found values
                                        _obj.currentVersion = reader["version"].ToString();
                                        _obj.typ = reader["type"].ToString();
                                        
                                        // versioner writes newVersion into _obj; a type without a
                                        // catalogue node ends in the outer catch and clears typ.
                                        versioner(_obj);

                                    }


                                }

                                
                                
                            }
                            else
                            {
                                // version table not existing with 2 fields and only one line
                                _obj.currentVersion = string.Empty;
                                // An empty typ keeps the file out of the page list.
                                _obj.typ = string.Empty;
                            }



                        }



                    }





                    connection.Close();
                    connection.Dispose();



                }
            }
            catch (Exception)
            {
                // Any failure, such as a file that is not a database, leaves typ empty so the file
                // is skipped.
                _obj.typ = string.Empty;
            }

            return _obj;



        }

        // gets the new version by given type from xml
        private static string versioner(RENNELIO.UI.GTStartPage.Tables _obj)
        {

            string newVers = string.Empty;
            string xmlCode = string.Empty;
            // The relative segments are appended to the executable path itself, not its folder,
            // and resolved by GetFullPath.
            string xmlPath = Path.GetFullPath(Assembly.GetEntryAssembly().Location + "..\\..\\..\\text\\db_update.xml");
            

            try
            {

                XmlDocument xmlFile = new XmlDocument();

                

                
                xmlFile.Load(xmlPath);
                             

                // The catalogue node is looked up by an element name equal to typ; its u_vers
                // attribute is the target version.
                XmlNode nodeI = xmlFile.DocumentElement.SelectSingleNode("/root/" + _obj.typ);

                

                _obj.newVersion = nodeI.Attributes["u_vers"].Value;


            }
            catch(FileNotFoundException)
            {
                // Only a missing catalogue is handled here; other errors reach the catch in
                // readDb.
                MessageBox.Show("not found");
            }



            return newVers;


        }

        //main table updater - written with arg sqliteCode to use foreach line in xml for one update process
        public static void tableUpdater(string _dbPath, string sqliteCode)
        {
            string dbPath = _dbPath.Replace(@"\\", @"\\\\");

            try
            {

                // Each script gets its own connection and no transaction, so every call commits on
                // its own.
                using (var connection = new SQLiteConnection(@"URI=file:" + dbPath))
                {

                    connection.Open();



                    using (var command = new SQLiteCommand(connection))
                    {
                        // updating from sqliteCode - taken from update_db xml
                        // normal
                        command.CommandText = sqliteCode;
                        command.ExecuteNonQuery();




                    }



                    connection.Close();
                    connection.Dispose();

                }
            }
            catch (Exception ex)
            {
                // The new message carries the full text of the original exception, stack trace
                // included.
                throw new Exception(ex.ToString()); // return exception to write from where this error comes
            }

        }

    }
}
