/*
 * Loads a rule file of key=value lines into a template that maps output attribute names to CSV
 * column positions, or to header titles when header mode is set. It then processes every .csv file
 * in the polling directory: each line is split on the configured separator, with double quotes as
 * text qualifiers, and turned into a dictionary of attribute to value. Rows that carry a name or
 * reverse lookup attribute are passed per file to sharedMethods.generateObject. Any malformed line
 * moves the whole file to the error directory and discards its rows. handleCsv runs getTemplate
 * before readCsv, and the per-file lists and maxValue are instance fields shared by these steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;

namespace DataImporter
{
    public class csvParser
    {
        /// <summary>
        /// Static, so rules loaded by getTemplate persist across instances. Each load starts from
        /// an empty table, so loading the same rule file again does not hit the duplicate check.
        /// </summary>
        private static Dictionary<string, string> csvStartTemplate = new Dictionary<string, string>();
        /// <summary>
        /// Per-file copy of the start template, rebuilt for each file in readCsv; in header mode
        /// headerTransform replaces its values with column indices.
        /// </summary>
        private Dictionary<string, string> csvWorkTemplate = new Dictionary<string, string>(csvStartTemplate);
        /// <summary>
        /// Highest column index in the active template, set by minPositionsTemplate; a data line
        /// needs more fields than this, so with a highest index of 3 a line needs at least 4
        /// fields.
        /// </summary>
        private int maxValue;
        private List<string> csvFilePathList = new List<string>();
        private List<string> csvFileLineList = new List<string>();
        private List<string> csvLineAtoms = new List<string>();
        private List<Dictionary<string, string>> rawObjectDicList = new List<Dictionary<string, string>>();

        /// <summary>
        /// Returns false when the template is invalid; otherwise it returns readCsv's result, which
        /// is true only if .csv files are still in the polling directory after processing.
        /// </summary>
        public bool handleCsv()
        {
            try
            {
                if (!getTemplate())
                {
                    sharedMethods.logger("ERROR: Invalid template" + "\r\n");
                    return false;
                }
                return readCsv();
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Could not read csvFiles" + "\r\n" + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Checks all three options and logs each one that is missing, rather than stopping at the
        /// first, so one run reports every problem.
        /// </summary>
        public bool testPreReq()
        {
            bool bol = true;

            if (string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_csv_rule_file").Trim()) || !File.Exists(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_csv_rule_file").Trim()))
            {
                sharedMethods.logger("ERROR: ConfigOption \"gtl_dataimporter_csv_rule_file\" does not exist or is defined wrong");
                bol = false;
            }
            if (string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_csv_header_bool")))
            {
                sharedMethods.logger("ERROR: ConfigOption \"gtl_dataimporter_csv_header_bool\" is not defined");
                bol = false;
            }
            if (string.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_csv_separator_char")))
            {
                sharedMethods.logger("ERROR: ConfigOption \"gtl_dataimporter_csv_separator_char\" is not defined");
                bol = false;
            }

            return bol;
        }

        /// <summary>
        /// Each rule line must split on '=' into exactly two non-blank parts. A blank line, a line
        /// without '=' (an index error that lands in the catch), a line with two '=' signs or a
        /// repeated key makes the whole template invalid.
        /// </summary>
        private bool getTemplate()
        {
            try
            {
                csvStartTemplate.Clear();
                foreach (string line in File.ReadLines(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_csv_rule_file"))))
                {
                    string[] substrings = line.Split('=');
                    if (!(string.IsNullOrWhiteSpace(substrings[0]) || string.IsNullOrWhiteSpace(substrings[1]) || csvStartTemplate.ContainsKey(substrings[0]) || (substrings.Count() != 2)))
                    {
                        csvStartTemplate.Add(substrings[0].Trim(), substrings[1].Trim());
                        sharedMethods.logger(substrings[0] + " = " + substrings[1]);
                    }
                    else
                    {
                        return false;
                    }
                }
                sharedMethods.logger("\r\n");
                // Without a header line the values must be integer column indices, and they are
                // validated here. In header mode the values are column titles, which are validated
                // per file after headerTransform.
                if (!CfgParser.getInstance().GetConfigoptionAsBool("gtl_dataimporter_csv_header_bool"))
                {
                    return minPositionsTemplate(csvStartTemplate);
                }
            }

            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Template file has wrong format" + "\r\n" + ex.ToString());
                return false;
            }
            return true;
        }

        private bool readCsv()
        {
            try
            {
                // A bad sleep value is only logged; processing continues without the wait.
                Thread.Sleep(CfgParser.getInstance().GetConfigoptionAsInt("gtl_dataimporter_sleeptime_int"));
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Badly set sleeptime" + "\r\n" + ex.ToString() + "\r\n" + "Please check if your data has been imported properly");
            }
            foreach (string dir in Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.csv"))
            {
                csvFilePathList.Add(dir);
            }

            for (int i = 0; i < csvFilePathList.Count; i++)
            {
                csvFileLineList.AddRange(File.ReadLines(csvFilePathList[i]));
                // A fresh copy per file keeps header-derived indices from one file out of the
                // next.
                csvWorkTemplate = new Dictionary<string, string>(csvStartTemplate);
                for (int j = 0; j < csvFileLineList.Count; j++)
                {
                    Dictionary<string, string> actlineObject = new Dictionary<string, string>();
                    csvFileLineList[j] = csvFileLineList[j].Trim();
                    // A line without the separator is accepted only when the template has fewer
                    // than two keys, which is the single-column case; otherwise the file is
                    // rejected in the else branch below.
                    if (csvFileLineList[j].Contains(CfgParser.getInstance().GetConfigoptionsAsChar("gtl_dataimporter_csv_separator_char")) || (csvStartTemplate.Keys.Count < 2))
                    {
                        try
                        {
                            csvLineAtoms = separate(csvFileLineList[j]);
                        }
                        catch (Exception ex)
                        {
                            sharedMethods.logger(string.Format("{0}" + Environment.NewLine, ex.ToString()) + "in this line:" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFileLineList[j]) + "of current file:" + Environment.NewLine + string.Format("{0}", csvFilePathList[i]));
                            sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                            fileClear();
                            // fileClear empties csvFileLineList and rawObjectDicList, so the loop
                            // would end anyway, and no rows from the rejected file reach
                            // generateObject below.
                            break;
                        }
                        // In header mode the first line supplies column titles. With the template
                        // name=Title and the header Id;Title, headerTransform yields name=1 and
                        // maxValue becomes 1. A title that matches no column stays as text, fails
                        // the integer check and rejects the file.
                        if (CfgParser.getInstance().GetConfigoptionAsBool("gtl_dataimporter_csv_header_bool") && (j == 0))
                        {
                            csvWorkTemplate = headerTransform(csvLineAtoms);
                            if (!minPositionsTemplate(csvWorkTemplate))
                            {
                                sharedMethods.logger("ERROR: Headerline" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFileLineList[j]) + "in file" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFilePathList[i]) + "does not fit into the current template");
                                sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                                fileClear();
                                break;
                            }
                            // The header line itself never becomes a row.
                            continue;
                        }
                        else
                        {
                            if (csvLineAtoms.Count <= maxValue)
                            {
                                sharedMethods.logger("ERROR: CSV-line" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFileLineList[j]) + "in file" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFilePathList[i]) + "does not contain the right amount of separators");
                                sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                                fileClear();
                                break;
                            }
                        }
                        foreach (var key in csvWorkTemplate.Keys)
                        {
                            try
                            {
                                // The template value is the column index; a value that is not
                                // numeric or is out of range lands in the catch.
                                actlineObject.Add(key, csvLineAtoms[Convert.ToInt32(csvWorkTemplate[key])].Trim());
                            }catch(Exception ex)
                            {
                                sharedMethods.logger("ERROR: At least one key or value doesn't fit the necessary format in file" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFilePathList[i]) + "line" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFileLineList[j]) + ex.ToString());
                                sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                                fileClear();
                                // This break leaves only the key loop; the check below then leaves
                                // the line loop too.
                                break;
                            }
                        }
                        if (csvFileLineList.Count == 0)
                        {
                            break;
                        }
                        // A row is kept only if it has the key "name" or "Name", or the configured
                        // reverse lookup key when that option is not empty. Keys come from the
                        // template, so this is decided by the rule file.
                        if (actlineObject.ContainsKey("name") || actlineObject.ContainsKey("Name") || ((CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter") != "") && (actlineObject.ContainsKey(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_reverse_lookup_parameter")))))
                        {
                            rawObjectDicList.Add(actlineObject);
                        }
                        else
                        {
                            sharedMethods.logger("ERROR: Line " + Environment.NewLine + string.Format("{0}", csvFileLineList[j]) + Environment.NewLine + "in File" + Environment.NewLine + Path.GetFileName(string.Format("{0}", csvFilePathList[i])) + Environment.NewLine + "does not contain the necessary attribute \"name\"");
                            sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                            fileClear();
                            break;
                        }
                        templateAusgabe(actlineObject);
                    }
                    else
                    {
                        sharedMethods.logger("ERROR: Line" + Environment.NewLine + string.Format("{0}", csvFileLineList[j]) + Environment.NewLine + "in file " + Path.GetFileName(string.Format("{0}", csvFilePathList[i])) + " does not contain the right Separator: \"" + string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_csv_separator_char")) + "\"");
                        sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                        fileClear();
                        break;
                    }
                    csvLineAtoms.Clear();
                }
                try
                {
                    // All rows of one file go to generateObject together with that file's path; if
                    // that call fails, the file is moved to the error directory.
                    if (rawObjectDicList.Any())
                    {
                        sharedMethods sharedMethods = new sharedMethods();
                        sharedMethods.generateObject(rawObjectDicList, csvFilePathList[i]);
                    }
                }
                catch (Exception ex)
                {
                    sharedMethods.logger("ERROR: At least one line of file" + Environment.NewLine + string.Format("{0}" + Environment.NewLine, csvFilePathList[i]) + "could not be transformed into a tblObject" + Environment.NewLine + ex.ToString());
                    sharedMethods.fileMove(csvFilePathList[i], CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_error_dir"));
                }
                // Resets per-file state before the next file is processed.
                rawObjectDicList.Clear();
                csvWorkTemplate.Clear();
                csvFileLineList.Clear();
            }
            if (Directory.GetFiles(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir")), "*.csv").Any())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches each template title against the trimmed header fields, ignoring case, and writes
        /// the matching column index into csvWorkTemplate. If a title occurs twice, the later
        /// column wins. The method returns csvWorkTemplate itself, not a copy.
        /// </summary>
        private Dictionary<string, string> headerTransform(List<string> headerAtoms)
        {
            foreach (var key in csvStartTemplate.Keys.ToList())
            {
                for (int i = 0; i < headerAtoms.Count; i++)
                {
                    if (csvStartTemplate[key].ToLower().Equals(headerAtoms[i].ToLower().Trim()))
                    {
                        csvWorkTemplate[key] = i.ToString();
                    }
                }
            }
            return csvWorkTemplate;
        }

        /// <summary>
        /// Every value must parse as an integer, or the method returns false. maxValue tracks the
        /// largest value, so {name: "2", id: "0"} gives 2, and an empty template gives true with
        /// maxValue 0.
        /// </summary>
        private bool minPositionsTemplate(Dictionary<string, string> maxVal)
        {
            int actVal = 0;
            maxValue = 0;
            foreach(var key in maxVal.Keys.ToList())
            {
                if (Int32.TryParse(maxVal[key],out actVal))
                {
                    if(maxValue < actVal)
                    {
                        maxValue = actVal;
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Logs one row; thumbnail values (key compared case-insensitively) are logged as a
        /// placeholder unless they start with "OR:".
        /// </summary>
        private void templateAusgabe(Dictionary<string, string> returnTemplate)
        {
            foreach (var key in returnTemplate.Keys)
            {
                if((key.ToLower() == "thumbnail") && (!returnTemplate[key].StartsWith("OR:")))
                {
                    sharedMethods.logger(key + " = [base64 bytes]");
                }
                else
                {
                    sharedMethods.logger(key + " = " + returnTemplate[key]);
                }
            }
            sharedMethods.logger("\r\n");
        }

        /// <summary>
        /// Discards the current file's lines, fields and collected rows; the path list and the
        /// working template are left as they are.
        /// </summary>
        private void fileClear()
        {
            csvLineAtoms.Clear();
            csvFileLineList.Clear();
            rawObjectDicList.Clear();
        }

        /// <summary>
        /// Splits on the separator, then rejoins pieces while their count of double quotes is odd,
        /// so separators inside quotes survive. Outer quotes are removed and doubled quotes
        /// collapse to one. With ';', the line a;"b;c";"say ""hi""" yields the pieces a, "b, c" and
        /// "say ""hi""", which give the fields a, b;c and say "hi".
        /// </summary>
        private List<string> separate(string _line)
        {
            List<string> output = new List<string>();
            string[] substrings = _line.Split(CfgParser.getInstance().GetConfigoptionsAsChar("gtl_dataimporter_csv_separator_char"));
            if ((_line.Where(x => x == '"').Count() % 2) == 0)
            {
                string workstring = "";
                for (int i = 0; i < substrings.Count(); i++)
                {
                    // The separator is put back only when continuing a field that is still open,
                    // that is, when workstring is not empty.
                    workstring += (workstring != "") ? Convert.ToString(CfgParser.getInstance().GetConfigoptionsAsChar("gtl_dataimporter_csv_separator_char")) : "";
                    workstring += substrings[i];
                    if ((workstring.Where(x => x == '"').Count() % 2) == 0)
                    {
                        if (workstring.Count() >= 2 && workstring.First() == '"' && workstring.Last() == '"')
                        {
                            output.Add(workstring.Substring(1, workstring.Count() - 2).Replace("\"\"", "\""));
                        }
                        else
                        {
                            output.Add(workstring.Replace("\"\"", "\""));
                        }
                        workstring = "";
                    }
                }

            }
            else
            {
                throw new Exception("ERROR: There is an odd number of textqualifieres");
            }
            return output;
        }
    }

}
