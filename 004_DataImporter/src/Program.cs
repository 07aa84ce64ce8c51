/*
 * Drives one import run. It loads the configuration, applies start-argument overrides, checks that
 * the configured database is reachable at the expected version, then lets RunImport hand each kind
 * of source to its parser. Settings come from main.cfg first, then from -p cfg files and -c
 * key/value pairs in argument order, so later ones win. Program.creds is set while the final
 * configuration is logged and decides whether the server login is tested. RunImport saves to the
 * database when at least one source flag is set, and finishes with pollingClear.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;

namespace DataImporter
{
    internal static class Program
    {
        /// <summary>
        /// Set only by CfgParser.GetConfigoptions when a server is configured. RunImport tests the
        /// login only when it is true.
        /// </summary>
        public static bool creds { get; set; } = false; //Wahr wenn Server, Nutzer und Passwort in Config vorhanden

        /// <summary>
        /// Holds the result of the first logger("-") call. CfgParser's constructor repeats that
        /// call only while this is false.
        /// </summary>
        public static bool wait { get; set; } = false;

        /// <summary>
        /// Returns early, without importing, when the configuration cannot be read, no database
        /// path is set, or the database version is not verCheck.
        /// </summary>
        private static void Main(string[] args)
        {
            // Compared as an exact string with dbVerChecker's result. Anything else, including the
            // empty string left by a failed connection, stops the run.
            const string verCheck = "1.8"; //DB-Version
            try
            {
                wait = sharedMethods.logger("-");
            }

            catch (Exception e)
            {
                // A logging failure is reported on the console and waits for Enter, but startup
                // continues.
                Console.WriteLine("Failed to create logfile\r\n" + e);
                Console.ReadLine();
            }

            try
            {
                // main.cfg is loaded first so the start arguments can override it. A failure here
                // reaches the outer catch and ends Main.
                CfgParser.getInstance().readConfigfile(); //Daten aus Standard-Config holen
                bool firstRun = true;

                // Stops one short of the end because every recognised switch reads at least one
                // following argument, so a lone final argument is never examined. Unrecognised
                // arguments fall through the switch and are skipped one at a time.
                for (int i = 0; i < args.Length - 1; i++) //mit StartArgs überschreiben
                {
                    switch (args[i].Trim(new char[] { ' ', '\t', '\r', '\n' }))
                    {
                        case "-p":
                            // Only an argument whose extension is exactly .cfg is read, and the
                            // comparison is case-sensitive. Otherwise i is not advanced, so that
                            // argument is checked as a switch on the next pass. Example: "-p
                            // extra.cfg" loads extra.cfg and skips both arguments.
                            if (Path.HasExtension(args[i + 1]))
                            {
                                if (Path.GetExtension(args[i + 1]) == ".cfg")
                                {
                                    try
                                    {
                                        CfgParser.getInstance().readConfigfile(args[i + 1].Trim(new char[] { ' ', '\t', '\r', '\n' }));
                                    }

                                    catch (Exception e)
                                    {
                                        // A bad extra cfg file is only logged. Settings from lines
                                        // read before the failure remain applied.
                                        sharedMethods.logger("\r\nERROR: .cfg-path \"" + args[i + 1] + "\" is invalid\r\n\r\n" + e + "\n");
                                    }

                                    i++;
                                }
                            }

                            break;

                        case "-c":

                            // -c takes a key and a value, e.g. "-c gtl_dataimporter_sleeptime_int
                            // 5000". If -c is the second-to-last argument, reading args[i + 2]
                            // throws and the outer catch ends Main.
                            if (CfgParser.getInstance().setConfigoption(args[i + 1].Trim(new char[] { ' ', '\t', '\r', '\n' }), args[i + 2].Trim(new char[] { ' ', '\t', '\r', '\n' })))
                            {
                                // Only the plain password is masked here, unlike the full listing
                                // logged later.
                                string shownValue = args[i + 1].Trim(new char[] { ' ', '\t', '\r', '\n' }) == "gtl_dataimporter_wc_login_password"
                                    ? "[encrypted]"
                                    : CfgParser.getInstance().GetConfigoptionAsString(args[i + 1]);

                                // The heading is written once, before the first accepted override.
                                if (firstRun)
                                {
                                    sharedMethods.logger("\r\n#####Configuration settings as committed to start args#####\n\rKey: " + args[i + 1] + " = " + shownValue);
                                    firstRun = false;
                                }
                                else
                                {
                                    sharedMethods.logger("Key: " + args[i + 1] + " = " + shownValue);
                                }
                            }
                            else
                            {
                                sharedMethods.logger("\r\nERROR: Configoption \"" + args[i + 1] + "\" is invalid\n\n");
                            }

                            // Skips the key and the value whether or not the key was accepted.
                            i += 2;
                            break;
                    }
                }
            }

            catch (Exception e)
            {
                sharedMethods.logger(e.ToString());
                return;
            }

            sharedMethods.fileCreator();
            sharedMethods.logger("\r\n####Final Configuration####\r\n");
            // Besides logging, this call decrypts credentials and sets creds, so it must come
            // before RunImport.
            CfgParser.getInstance().GetConfigoptions();

            // Whitespace-only paths count as missing.
            if (string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_path").Trim(new char[] { ' ', '\t', '\r', '\n' }))) //testen ob DB vorhanden
            {
                sharedMethods.logger("ERROR: A path to a database is mandatory!");
                return;
            }

            string dbver = "";
            try
            {
                // A failed connection is logged and leaves dbver empty, so the version check below
                // stops the run.
                dbver = sharedMethods.dbVerChecker();
            }

            catch
            {
                sharedMethods.logger("ERROR: Could not connect to Database. Please check gtl_dataimporter_db_path in cfg-File");
            }

            sharedMethods.logger("\r\n####Library Version####\r\nLibrary Version = " + dbver);

            if (dbver != verCheck)
            {
                sharedMethods.logger("ERROR: Cannot write to GENIUS TOOLS Library database version other than 1.8. The whole data import process has been stopped.");
                return;
            }

            // The thumbnail path is optional; an empty one only produces a note.
            if (string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_db_thumbnail_path").Trim(new char[] { ' ', '\t', '\r', '\n' })))
            {
                sharedMethods.logger("PLEASE NOTE: \"gtl_dataimporter_db_thumbnail_path\" was not set. Thumbnails will not be saved\r\n");
            }

            RunImport();
        }

        /// <summary>
        /// Handles the sources in a fixed order: CSV files, XML files, JSON files, then the remote
        /// server. dataFile records whether any source was present at all, and the other flags
        /// record which parts succeeded. The database save runs only when at least one of those
        /// flags is true, and pollingClear runs in every case.
        /// </summary>
        private static void RunImport()
        {
            #region Logic

            bool dataFile = false;
            bool dataXML = false;
            bool dataZIP = false;
            bool dataSearch = false;
            bool dataRest = false;
            // Starts true and is reset when there are no CSV files or CSV handling reports
            // failure. An exception thrown while handling CSVs leaves it true, which still allows
            // the save below.
            bool anyData = true;

            // Only the polling directory itself is searched, because GetFiles with a pattern does
            // not recurse by default.
            if (Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.csv").Any()) //Ordner nach .csv-Sources durchsuchen
            {
                dataFile = true;
                sharedMethods.logger("\r\n##### CSV-Files #####\r\nFound " + Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.csv").Count() + " CSV-File(s) in polling directory.");
                csvParser csvParse = new csvParser();
                try
                {
                    // testPreReq guards handleCsv, so CSV files are not processed while required
                    // options are missing.
                    if (!csvParse.testPreReq())
                    {
                        sharedMethods.logger("ERROR: Not all necessary ConfigOptions are filled properly");
                        anyData = false;
                    }
                    else
                    {
                        if (!csvParse.handleCsv())
                        {
                            sharedMethods.logger("ERROR: Could not process all CSV-Data");
                            anyData = false;
                        }
                    }
                }

                catch (Exception e)
                {
                    sharedMethods.logger(e.ToString());
                }
            }
            else
            {
                anyData = false;
            }

            if (Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.xml").Any())
            {
                sharedMethods.logger("\r\n##### User defined XML-Files #####\r\n");
                dataFile = true;
                // The XML parser runs only with a non-empty rule file; XML files without one are
                // just reported.
                if (CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_xml_rule_file").Trim(new char[] { ' ', '\t', '\r', '\n' }) != "" && CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_xml_rule_file").Trim(new char[] { ' ', '\t', '\r', '\n' }) != null)
                {
                    xmlParser xmlParse = new xmlParser();

                    try
                    {
                        dataXML = xmlParse.handleXml(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_xml_rule_file").Trim(new char[] { ' ', '\t', '\r', '\n' }));
                        if (!dataXML)
                        {
                            sharedMethods.logger("Could not process user defined XMLs");
                        }
                    }
                    catch (Exception e)
                    {
                        sharedMethods.logger(e.ToString());
                    }
                }
                else
                {
                    sharedMethods.logger("No XML-Rule-File");
                }
            }

            // JSON files are not imported: each one is logged and moved to the error directory.
            if (Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.json").Any())
            {
                foreach (string files in Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.json"))
                {
                    sharedMethods.logger("ERROR: Unknown JSON-File " + Path.GetFileName(files) + " in\r\n" + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir") + "\r\nwas moved to\r\n" + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                    sharedMethods.fileMove(files, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                }
            }

            if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_server").Trim(new char[] { ' ', '\t', '\r', '\n' })))
            {
                sharedMethods.logger("\r\n#### Windchill-Files ####\r\n");
                dataFile = true;

                // The CSRF endpoint under the server address is the target of the login test.
                string domain = CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_server") + "/servlet/rest/security/csrf";
                bool loggedIn = false;
                // Without credentials from the config, the test is skipped and loggedIn stays
                // false, which is then logged as an invalid username or password.
                if (creds)
                {
                    loggedIn = testCred(domain);
                }

                if (loggedIn)
                {
                    // At least one XSLT key must be set. The web API download and the REST-based
                    // imports are independent, and both run when both keys are set.
                    if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_webapi_xslt").Trim(new char[] { ' ', '\t', '\r', '\n' })) || !string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_xslt").Trim(new char[] { ' ', '\t', '\r', '\n' })))
                    {
                        if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_webapi_xslt").Trim(new char[] { ' ', '\t', '\r', '\n' })))
                        {
                            wcParser wcParse = new wcParser();

                            try
                            {
                                dataZIP = wcParse.zipGetter();
                                if (!dataZIP)
                                {
                                    sharedMethods.logger("No Files from WindchillWebAPI");
                                }
                            }
                            catch (Exception e)
                            {
                                sharedMethods.logger(e.ToString());
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_xslt").Trim(new char[] { ' ', '\t', '\r', '\n' })))
                        {
                            // The saved-search import also needs rest_select and wcSearch_name,
                            // while the query import below needs wc_rest_query. Either one can run
                            // without the other.
                            if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_select").Trim(new char[] { ' ', '\t', '\r', '\n' })) && !string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wcSearch_name").Trim(new char[] { ' ', '\t', '\r', '\n' })))
                            {
                                wcSearchParser wcSearchParse = new wcSearchParser();

                                try
                                {
                                    dataSearch = wcSearchParse.saveSearch();
                                    if (!dataSearch)
                                    {
                                        sharedMethods.logger("No Files from Windchill SavedSearch RestAPI");
                                    }
                                }
                                catch (Exception e)
                                {
                                    sharedMethods.logger(e.ToString());
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_query").Trim(new char[] { ' ', '\t', '\r', '\n' })))
                            {
                                restParser restParse = new restParser();

                                try
                                {
                                    dataRest = restParse.restGetter();
                                    if (!dataRest)
                                    {
                                        sharedMethods.logger("No Files from Windchill RestAPI Query");
                                    }
                                }
                                catch (Exception e)
                                {
                                    sharedMethods.logger(e.ToString());
                                }
                            }
                        }
                    }
                    else
                    {
                        sharedMethods.logger("No Windchill related XSLT-File defined");
                    }
                }
                else
                {
                    sharedMethods.logger("ERROR: Invalid Windchill username and/or password");
                }
            }

            // dataFile is false only when no CSV file, XML file or server setting existed. JSON
            // files alone do not set it.
            if (!dataFile)
            {
                sharedMethods.logger("\r\nNOTE: There was no Windchill server defined nor were there any files in a polling directory from other sources. Are you missing some configuration?");
            }
            else
            {
                // Saves when any flag is true. For example, failed CSV handling (anyData false)
                // with successful XML (dataXML true) still saves.
                if (dataXML == true || dataZIP == true || dataSearch == true || dataRest == true || anyData == true)
                {
                    try
                    {
                        if (!sharedMethods.saveFile())
                        {
                            sharedMethods.logger("ERROR: Files could not be saved to database!");
                        }
                    }
                    catch (Exception e)
                    {
                        sharedMethods.logger(e.ToString());
                    }
                }
                else //es gab "Sources" im Polling-Ordner die aber nicht gültig waren
                {
                    sharedMethods.logger("\r\nERROR: The chosen data could not be processed properly. Are you missing some configuration?");
                }
            }

            // Runs after the save attempt, whatever its result.
            sharedMethods.pollingClear();

            #endregion Logic
        }

        /// <summary>
        /// Treats any HTTP status below 400 as a usable connection. A WebException's attached
        /// response is used for the status check. When there is none, as with connection failures,
        /// the method returns false. Each response obtained is closed before returning.
        /// </summary>
        private static bool testCred(string domain)
        {
            HttpWebResponse webResponse = null;

            try
            {
                webResponse = sharedMethods.webStream(domain);
            }
            catch (WebException e)
            {
                webResponse = (HttpWebResponse)e.Response;
                sharedMethods.logger(e.ToString());
            }

            if (webResponse == null)
            {
                sharedMethods.logger("ERROR: Could not connect to server");
                return false;
            }

            if (webResponse.StatusCode < HttpStatusCode.BadRequest)
            {
                webResponse.Close();
                sharedMethods.logger("Server is connectable");
                return true;
            }
            else
            {
                webResponse.Close();
                sharedMethods.logger("ERROR: Could not connect to server");
                return false;
            }
        }
    }
}
