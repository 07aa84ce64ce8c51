using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Xsl;

namespace DataImporter
{
    /// <summary>
    /// Works on xml files in the configured polling directory, transforms them into key/value lists and calls
    /// generateObject to generate database entries
    /// </summary>
    internal class xmlParser
    {
        /// <summary>
        /// Static, so shared by all instances and kept between calls. xmlFilePathListOld holds the
        /// handled files still in the polling folder, so that a call with another stylesheet does not
        /// read them again; a file moved out while it was handled is not kept, so a new file under its
        /// path is read.
        /// </summary>
        private static List<string> xmlFilePathList = new List<string>();
        private static List<string> xmlFilePathListOld = new List<string>();

        /// <summary>
        /// transforms the xml files of the polling directory with the given xslt file
        /// </summary>
        /// <returns>true if there are still xml files in the polling directory</returns>
        public bool handleXml(string origin)
        {
            bool restart;

            // Only the top level is checked here, while xmlReader searches subfolders too; files
            // that sit only in subfolders make this return false without being read.
            if (Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.xml").Any())
            {
                try
                {
                    restart = xmlReader(origin);
                }
                catch (Exception ex)
                {
                    // The original exception survives only as text inside the new message.
                    throw new Exception("ERROR: " + ex);
                }
            }
            else
            {
                return false;
            }
            return restart;
        }


        /// <summary>
        /// Reads a list of xml- Files and transforms it in a readable format for further insert into database
        /// </summary>
        /// <returns></returns>
        private bool xmlReader(string orig)
        {
            var xmlOut = "";
            var xslt = new XslCompiledTransform();
            try
            {
                // If the stylesheet cannot be loaded nothing is imported and false is returned, so
                // the caller sees no pending files.
                xslt.Load(@orig);
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: No XSLT-File\r\n" + ex);
                return false;
            }

            try
            {
                // The wait happens before the directory is listed; a bad setting is only logged
                // and the import continues without it.
                Thread.Sleep(CfgParser.getInstance().GetConfigoptionAsInt("gtl_dataimporter_sleeptime_int"));
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Badly set sleeptime\r\n" + ex + "\r\nPlease check if your data has been imported properly");
            }

            // The previous batch is remembered as handled before the list is rebuilt.
            if (xmlFilePathList.Count != 0)
            {
                xmlFilePathListOld.AddRange(xmlFilePathList.Where(File.Exists));
            }
            xmlFilePathList.Clear();

            //iterates over all files in directory
            foreach (var file in Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.xml", SearchOption.AllDirectories))
            {
                if (!xmlFilePathList.Contains(file) && !xmlFilePathListOld.Contains(file))
                {
                    xmlFilePathList.Add(file);
                }
            }

            if (xmlFilePathList.Count == 0)
            {
                return false;
            }

            //generates list per file if they have key/value pairs
            foreach (var path in xmlFilePathList)
            {
                sharedMethods.logger("\r\n####XML File: " + Path.GetFileName(path) + "####\r\n");

                List<Dictionary<string, string>> allObjects = new List<Dictionary<string, string>>();
                using (StringWriter writer = new StringWriter())
                {
                    try
                    {
                        //liest XML-File und transformiert zu in XSLT angebenen Format
                        //reads XML-File and translates it into XSLT given format
                        xslt.Transform(@path, null, writer);
                        xmlOut = writer.ToString();
                        xmlOut = xmlOut.Trim(new char[] { ' ', '\t', '\r', '\n' });
                    }
                    catch (Exception ex)
                    {
                        sharedMethods.logger("ERROR: File " + string.Format("{0}", Path.GetFileName(path)) + " is invalid\r\n" + string.Format("{0}", ex));
						// The file is moved and skipped; allObjects stays empty for it.
						sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
						continue;
                    }
                    writer.Close();
                }
                List<string> xmlClean = new List<string>();
                try
                {
                    //Prüft ob Files überhaupt in XML enthält, ansonsten FEHLER
                    //Wenn in Xml File vorhanden aber nicht im XSLT angepasst dann entsteht eine Fehlermeldung
                    //checks if there are entries in XML else ERROR
                    //creates an error if content is in XML but not adjusted in XSLT
                    if (String.IsNullOrEmpty(xmlOut.Trim()))
					{
						sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
						throw new Exception("ERROR: Xslt-File and xmlFile do not match. \r\nCheck xml-file " + string.Format("{0}", Path.GetFileName(path)) + " if there are objects. It was moved to error-folder");
                    }

                    //if there's no separator in transformed xml deny handling of Files
                    if (!xmlOut.Contains("-"))
					{
						sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
						throw new Exception("ERROR: Xslt-File does not include the necessary separator for single objects. xml-file " + string.Format("{0}", Path.GetFileName(path)) + " was moved to error-folder");
                    }
                    if (xmlOut.Contains("\n"))
                    {
                        // Lines may still end in '\r'; each entry is trimmed below.
                        xmlClean = xmlOut.Split('\n').ToList<string>();
                    }
                    else
					{
						sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
						throw new Exception("ERROR: The xslt-file does not include any necessary '\\n'\nxml-file " + string.Format("{0}", Path.GetFileName(path)) + " was moved to error-folder");
                    }

                }
                catch (Exception ex)
                {
                    // The exceptions thrown above end up only in the log; xmlClean stays empty, so
                    // no record of this file is built or written.
                    sharedMethods.logger("\r\n" + string.Format("{0}", ex));
                }

                var output = "";
                var listToTransmit = new Dictionary<string, string>();
                //Handling if schema-file(xslt) and xml-file do not match
                foreach (var entry in xmlClean)
                {
                    output = entry.Trim(new char[] { ' ', '\t', '\r', '\n' });

                    // A "-" line closes the current object. Fields after the last "-" never reach
                    // allObjects, e.g. "name=A\n-\nname=B" yields only the record for A.
                    if (output == "-")
                    {
                        //handles generated xml stripping objects into list per key/value
                        Dictionary<string, string> tmpListVeryTmp = new Dictionary<string, string>();
                        // Copy the fields because listToTransmit is cleared and reused for the
                        // next object.
                        foreach (var key in listToTransmit.Keys.ToList())
                        {
                            tmpListVeryTmp.Add(key, listToTransmit[key]);
                        }

                        listToTransmit.Clear();
                        
                        try
                        {
                            //if there is a key "name" it will be accepted and will write to database
                            // else it will create an error and delete all objects of one file
                            if (tmpListVeryTmp.ContainsKey("name") || tmpListVeryTmp.ContainsKey("Name"))
                            {
                                allObjects.Add(tmpListVeryTmp);

                                foreach (var key in tmpListVeryTmp.Keys.ToList())
                                {
                                    // Thumbnail values not starting with "OR:" are logged only as
                                    // a placeholder.
                                    if (key.ToLower() == "thumbnail" && !tmpListVeryTmp[key].StartsWith("OR:"))
                                    {
                                        sharedMethods.logger(key.ToString() + " = " + "[base64 bytes]");
                                    }
                                    else
                                    {
                                        sharedMethods.logger(key.ToString() + " = " + tmpListVeryTmp[key]);
                                    }
                                }
                                sharedMethods.logger("\r\n");
                            }
                            else
                            {
                                // Fehlerausgabe bei nicht passenden files
                                // error output for not fitting files
                                sharedMethods.logger("ERROR: A key \"name\" is mandatory! Check XSLT-File " +
                                    string.Format("{0}", Path.GetFileName(Path.GetFullPath(orig))) + "for a corresponding entry" +
                                    " or file " + string.Format("{0}", Path.GetFileName(Path.GetFullPath(path))) + " for an object" +
                                    " without entry in corresponding name-tag.\r\n" +
                                    "No object in this file has been moved to database");
								sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));

								// Clearing drops records already accepted from this file, so one
								// object without a name keeps the whole file out of the database.
								allObjects.Clear();
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            sharedMethods.logger(string.Format("\\r\\n{0}", ex));
                        }
                        continue;
                    }

                    var lineFromFake = new string[] { };
                    //true if object contains '='
                    if (output.Contains("="))
                    {
                        lineFromFake = output.Split('=');
                    }
                    else
                    {
                        // error if lines contain no '='
						sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
						sharedMethods.logger("ERROR: Xslt-File does not include the necessary separator for keys and values: '=' in xml-Line " +
                            string.Format("{0}", output) + "\nxml-file " + string.Format("{0}", Path.GetFileName(path)) + " moved to error-folder");
                        // Records completed before this line are dropped, as the file was moved.
                        allObjects.Clear();
                        break;
                    }

                    //Insert into list, if there is a '=' in line, to avoid exception
                    try
                    { 
                        // The duplicate check uses the untrimmed key but Add uses the trimmed one,
                        // so " name" after "name" reaches Add and throws; the catch below then
                        // moves the file and rethrows.
                        if (lineFromFake.Count() == 2 && !listToTransmit.ContainsKey(lineFromFake[0]))
                        {
                            listToTransmit.Add(lineFromFake[0].Trim(), lineFromFake[1]);
                        }
                        else if (lineFromFake.Count() > 2 && !listToTransmit.ContainsKey(lineFromFake[0]))
                        {
                            // A value may itself contain '='; the extra parts are joined back,
                            // e.g. "url=a=b" splits into three parts and is stored as key "url"
                            // with value "a=b". The value is not trimmed.
                            for (int i = 2; i < lineFromFake.Count(); i++)
                            {
                                lineFromFake[1] += "=" + lineFromFake[i];
                            }

                            listToTransmit.Add(lineFromFake[0].Trim(), lineFromFake[1]);
                        }
                        else
                        {
							//moves file into Error-Folder
							sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
							throw new Exception("ERROR: Key: \"" + string.Format("{0}", lineFromFake[0]) + "\" already exists!\nCheck xslt-file for invalid format! xml-file " +
                                string.Format("{0}", Path.GetFileName(path)) + " moved to error-folder");
                        }
                    }
                    catch (Exception ex)
                    {
						//moves file into Error-Folder
						sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
						// This rethrow leaves the method, so later files of this batch are not
						// read; they are dropped from xmlFilePathList so that only the files read
						// so far are moved into xmlFilePathListOld at the top of the next call.
						xmlFilePathList.RemoveRange(xmlFilePathList.IndexOf(path) + 1, xmlFilePathList.Count - xmlFilePathList.IndexOf(path) - 1);
						throw new Exception("ERROR: Unexpected Error reading xml-file: " + string.Format("{0}", Path.GetFileName(path)) +
                            " Check xslt-file for invalid format! " + string.Format("{0}", ex));
                    }
                }
                //allObjects are written as objects to corresponding tables
                try
                {
                    if (allObjects.Any())
                    {
                        sharedMethods sharedMethods = new sharedMethods();
                        sharedMethods.generateObject(allObjects, path);
                    }
                }
                catch (Exception ex)
                {
                    sharedMethods.logger("ERROR: At least one line of file " + string.Format("{0}", Path.GetFileName(path))
                        + " could not be transformed into a tblObject\r\n" + string.Format("{0}", ex));
					
                    sharedMethods.fileMove(path, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                }
            }
            //resets list of handled files
            xmlFilePathListOld.AddRange(xmlFilePathList.Where(File.Exists));
            xmlFilePathList.Clear();

            if (orig != CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_xslt"))
            {
                xmlFilePathList.Clear();
            }

            //if there are still files in the pollDirectory call this function again
            if (Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.xml", SearchOption.AllDirectories).Any())
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
