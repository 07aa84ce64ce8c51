/*
 * Runs a named saved search on the configured server's REST API and stores its results for
 * conversion. Three requests follow in order. The first fetches a CSRF nonce, its header name and
 * a cookie using the configured login. The second lists saved searches to find the id of the one
 * named in configuration. The third POSTs to that search's results with the nonce header and
 * cookie. Non-empty results are written to _wcSearch.json in the polling directory and passed to
 * sharedMethods.jsonXmler with the REST XSLT option.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace DataImporter
{
    public class wcSearchParser
    {
        public bool saveSearch()
        {
            string hostname = CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_server");
            string nonce;
            string nonceKey;
            string jsonstring;

            NetworkCredential myCred = new NetworkCredential(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_login_name"), CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_login_password"));

            //Search ID

            JsonSerializer jsons = new JsonSerializer();

            CookieContainer myContainer = new CookieContainer();
            HttpWebRequest httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}", hostname) + "/servlet/rest/security/csrf");
            httpWebRequest.UseDefaultCredentials = false;
            httpWebRequest.PreAuthenticate = true;
            httpWebRequest.Credentials = myCred;
            // The cookie container captures the cookie set by the CSRF endpoint so it can be sent
            // with the later POST.
            httpWebRequest.CookieContainer = myContainer;

            HttpWebResponse webResponse = (HttpWebResponse)httpWebRequest.GetResponse();
            using (JsonTextReader rest = new JsonTextReader(new StreamReader(webResponse.GetResponseStream())))
            {
                jsonstring = jsons.Deserialize(rest).ToString();
            }
            JObject myJobject = JObject.Parse(string.Format("{0}", jsonstring));

            // The nonce and the name of the header it must travel in are both read from the first
            // item's attributes.
            nonce = (string)myJobject["items"][0]["attributes"]["nonce"];
            nonceKey = (string)myJobject["items"][0]["attributes"]["nonce_key"];
            Cookie csrftoken = null;
            // Only the last cookie returned for the CSRF address is kept.
            foreach (Cookie tempCookie in myContainer.GetCookies(httpWebRequest.RequestUri))
            {
                csrftoken = tempCookie;
            }

            // %24select is the URL-encoded $select, limiting the listing to each search's name.
            httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}", hostname) + "/servlet/rest/search/saved-searches?%24select=name");
            httpWebRequest.UseDefaultCredentials = true;
            httpWebRequest.PreAuthenticate = true;
            httpWebRequest.Credentials = myCred;

            webResponse = (HttpWebResponse)httpWebRequest.GetResponse();

            using (JsonTextReader rest = new JsonTextReader(new StreamReader(webResponse.GetResponseStream())))
            {
                jsonstring = jsons.Deserialize(rest).ToString();
            }

            int counter = 0;
            myJobject = JObject.Parse(string.Format("{0}", jsonstring));
            var children = myJobject["items"].Children();
            // The names appear in the same order as items, so counter gives the index whose id
            // belongs to the matching name.
            var searchList =
                    from p in children["attributes"]
                    select p["name"].ToString();

            foreach (string searchItem in searchList)
            {
                if (searchItem == CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wcSearch_name"))
                {
                    // The id is prefixed with "/" so it can be appended directly to the
                    // saved-searches path.
                    jsonstring = "/" + (string)myJobject["items"][counter]["id"];
                    break;
                }
                counter++;
            }
            webResponse.Close();
            sharedMethods.logger("SearchID: " + jsonstring);

            //Getting Result
            sharedMethods.logger("CSRF header: " + nonceKey);
            sharedMethods.logger(string.Format("{0}", hostname) + "/servlet/rest/search/saved-searches" + string.Format("{0}", jsonstring) + "/results?%24select=" + string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_select")));

            httpWebRequest = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}", hostname) + "/servlet/rest/search/saved-searches" + string.Format("{0}", jsonstring) + "/results?%24select=" + string.Format("{0}", CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_rest_select")));
            httpWebRequest.UseDefaultCredentials = true;
            httpWebRequest.PreAuthenticate = true;
            httpWebRequest.Credentials = myCred;
            try
            {
                httpWebRequest.Method = "POST";
                // The body asks for up to 100000 results in one response.
                string postData = "{\"maxResults\": 100000}";
                var data = Encoding.ASCII.GetBytes(postData);
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Accept = "application/json";
                // The header name is the nonce_key value and its value the trimmed nonce, matching
                // the token issued by the first request.
                httpWebRequest.Headers.Add(nonceKey, nonce.Trim());
                if (csrftoken != null)
                {
                    httpWebRequest.CookieContainer = new CookieContainer();
                    httpWebRequest.CookieContainer.Add(csrftoken);
                }
                var stream = httpWebRequest.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();

                webResponse = (HttpWebResponse)httpWebRequest.GetResponse();

                using (JsonTextReader rest = new JsonTextReader(new StreamReader(webResponse.GetResponseStream())))
                {
                    jsonstring = jsons.Deserialize(rest).ToString();
                }

                myJobject = JObject.Parse(string.Format("{0}", jsonstring));
                // An empty items array returns false and no file is written.
                if (myJobject["items"].Count() != 0)
                {
                    File.WriteAllText(Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), "_wcSearch.json"), jsonstring);
                }
                else
                {
                    return false;
                }
                return sharedMethods.jsonXmler(true, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_rest_xslt").Trim(' ', '\t', '\r', '\n'));
            }
            catch (System.Exception ex)
            {
                // Any failure in the results phase is rethrown as a new exception carrying the
                // original's full text.
                throw new System.Exception(ex.ToString());
            }
        }
    }
}
