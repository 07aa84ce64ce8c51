/*
 * Fetches items from a Windchill REST query, optionally narrowed to those modified within a
 * configured number of days, and saves the response as JSON in the polling directory before
 * passing it to sharedMethods.jsonXmler with a configured XSLT path. restGetter reads its settings
 * from the CfgParser singleton and calls serializer, which appends an item count to the configured
 * query URL and returns the response as JSON text. With a day window, the count grows by one batch
 * per round until the window is covered, and a last request then asks for exactly as many items as
 * had stamps inside it. Known failures are logged and give false, while other exceptions are
 * rethrown with a wrapping message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace DataImporter
{
    class restParser
    {
        /// <summary>
        /// Returns true only when the final response held items, the file was written and jsonXmler
        /// reported success; bad settings, empty responses or no dates inside the window give
        /// false.
        /// </summary>
        public bool restGetter()
        {
            try
            {
                JObject json = new JObject();
                int objectCounter;
                int queryDays;
                string jsonString = "";

                // An empty or blank batch size becomes 0, which is later appended to the URL as
                // is; a value that is present but not an int stops the run.
                if (String.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_int")))
                {
                    objectCounter = 0;
                }
                else
                {
                    try
                    {
                        objectCounter = CfgParser.getInstance().GetConfigoptionAsInt("gtl_dataimporter_rest_query_int");
                    }
                    catch(Exception e)
                    {
                        sharedMethods.logger("ERROR: The value of \"gtl_dataimporter_rest_query_int\" is no proper int value. It is set as "+ CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_int") + e.ToString());
                        return false;
                    }
                }

                //If only a query interval is requested, several queries need to be done
                if (!String.IsNullOrWhiteSpace(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_days"))
                    && (CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_days").Trim() != "0"))
                {
                    try
                    {
                        queryDays = CfgParser.getInstance().GetConfigoptionAsInt("gtl_dataimporter_rest_query_days");
                    }
                    catch (Exception e)
                    {
                        sharedMethods.logger("ERROR: The value of \"gtl_dataimporter_rest_query_days\" is no proper int value. It is set as " + CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_days")+e.ToString());
                        return false;
                    }

                    // The loop ends only when the trimming branch sets this to false, through a
                    // return, or through an exception; continue restarts it with the larger count.
                    bool deprecated = true;
                    // Holds the modifyStamp dates of the current response only and is cleared
                    // before each larger fetch.
                    List<DateTime> dates = new List<DateTime>();

                    while (deprecated)
                    {

                        jsonString = serializer(objectCounter);
                        json = JObject.Parse(string.Format("{0}", jsonString));
                        if (json["items"].Children().Count() == 0)
                            return false;

                        var attributeList = json["items"].Children();

                        // Each item's attributes object is searched for
                        // thePersistInfo.modifyStamp. A missing key gives null, which falls into
                        // the blank-string branch and is logged, while a string that
                        // DateTime.Parse rejects is dropped silently by the empty catch.
                        foreach (JToken t in attributeList["attributes"].Select(p => p["thePersistInfo.modifyStamp"]))
                        {
                            string attributeString = t?.ToString();
                            try
                            {
                                if (!String.IsNullOrWhiteSpace(attributeString))
                                {
                                    dates.Add(DateTime.Parse(attributeString));
                                }
                                else
                                {
                                    sharedMethods.logger("At least one date is missing!");
                                }
                            }
                            catch
                            {

                            }
                        }


                        if (!dates.Any())
                        {
                            sharedMethods.logger("The imported objects from Windchill lack the value \"thePersistentInfo.modifyStamp\"");
                            return false;
                        }

                        // The window check uses the last date that parsed, with the time of day
                        // dropped, so an item whose stamp failed to parse is not treated as the
                        // last one.
                        DateTime lastDate = dates[dates.Count - 1].Date;

                        // The batch keeps growing while the last item of the response is still
                        // inside the look-back window and the server returned as many items as
                        // were asked for; with a zero batch size, or fewer items than asked for,
                        // it stops at once because the whole set was already fetched.
                        if (DateTime.Compare(lastDate, DateTime.Now.Date.AddDays(-queryDays)) >= 0 && objectCounter != 0 && attributeList.Count() >= objectCounter)
                        {
                            try
                            {
                                // The count appended to the query URL grows by one batch per
                                // round, e.g. batch 50 gives 50, 100, 150 until the last item
                                // falls before the window or fewer items come back.
                                objectCounter += CfgParser.getInstance().GetConfigoptionAsInt("gtl_dataimporter_rest_query_int");
                                dates.Clear();
                                continue;
                            }
                            catch(Exception e)
                            {
                                sharedMethods.logger("ERROR: Your interval at \"gtl_dataimporter_rest_query_int\" is probably set to big"+ e.ToString());
                                return false;
                            }
                        }
                        else
                        {
                            // Walking from the end means a removal never shifts indices that have
                            // not been visited yet. For example, with 7 days and today being the
                            // 10th, stamps dated before the 3rd are removed.
                            for (int i = dates.Count - 1; i >= 0; i--)
                            {
                                DateTime someDate = dates[i].Date;
                                //date before the query interval
                                if ((DateTime.Compare(someDate, DateTime.Now.Date.AddDays(-CfgParser.getInstance().GetConfigoptionAsInt("gtl_dataimporter_rest_query_days"))) < 0)
                                && (!String.IsNullOrEmpty(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_days"))) && (CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_query_days") != "0"))
                                {
                                    dates.Remove(dates[i]);
                                }
                            }

                            // The final request asks for as many items as had stamps inside the
                            // window; for example, 37 of 100 gives a query ending in 37.
                            if (dates.Any())
                            {
                                jsonString = serializer(dates.Count);
                            }
                            else
                            {
                                return false;
                            }
                            deprecated = false;
                        }
                    }
                }
                else
                {
                    // Without a day window, a single request with count 0 is made.
                    jsonString = serializer(0);
                }

                // Both branches leave the text of the last response in jsonString, which is parsed
                // again here only to check that items is not empty.
                json = JObject.Parse(string.Format("{0}", jsonString));

                if (json["items"].Children().Count() != 0)
                {
                    // The response text is saved under the fixed name _wcRest.json in the polling
                    // directory and overwrites any earlier file of that name.
                    File.WriteAllText(Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), "_wcRest.json"), jsonString);
                }
                else
                {
                    return false;
                }

                // The XSLT path is stripped of spaces, tabs and line breaks first, and the result
                // of jsonXmler becomes this method's result.
                return sharedMethods.jsonXmler(true, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_xslt").Trim(new char[] { ' ', '\t', '\r', '\n' }));
            }
            catch (Exception e)
            {
                // Any exception, including a response without an items key or a failed web
                // request, is rethrown with the original exception text appended.
                throw new Exception("ERROR: Could not get files from Windchill-Rest server\r\n" + e);
            }
        }

        /// <summary>
        /// Builds the request URL by appending urlInt directly to the configured query string, so a
        /// batch of 50 adds the characters 50 to its end.
        /// </summary>
        private string serializer(int urlInt)
        {
            //Windchill Rest client code
            JsonSerializer serializer = new JsonSerializer();
            string restResponse = "";

            using (JsonTextReader reader = new JsonTextReader(new StreamReader((sharedMethods.webStream(string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_query")) + urlInt.ToString()).GetResponseStream()))))
            {
                // The response stream is deserialized into a JSON token and turned back into text
                // with ToString, so callers get reformatted JSON rather than the raw response
                // text.
                restResponse = serializer.Deserialize(reader).ToString();
            }
            return restResponse;
        }
    }
}
