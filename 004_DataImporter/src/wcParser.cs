/*
 * Downloads a zip of all objects from the configured server into the polling directory, unpacks it
 * with unZipper, and hands the result to sharedMethods.jsonXmler using the web-API XSLT option.
 * Download errors are rethrown wrapped with a message, and unzip errors are logged and yield
 * false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;

namespace DataImporter
{
    public class wcParser
    {
        public bool zipGetter()
        {
            try
            {
                HttpWebResponse zipRespone = sharedMethods.webStream(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_server").Trim(' ', '\t', '\r', '\n') + "/wtcore/jsp/solrino/GET.jsp?action=GetAllObjectsZipped");
                // A response that is not application/zip is treated as no data and returns false
                // before anything is written.
                if (zipRespone.ContentType.Contains("application/zip"))
                {
                    // The tick count makes the downloaded file name distinct, e.g.
                    // "638000000000000000_wcZip.zip".
                    using (var fileStream = System.IO.File.OpenWrite(Path.Combine(CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_polling_dir"), DateTime.Now.Ticks + "_wcZip.zip")))
                    {
                        zipRespone.GetResponseStream().CopyTo(fileStream);
                    }
                    zipRespone.Dispose();
                    zipRespone.Close();
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ERROR: Could not get files from Windchill server" + "\r\n" + ex);
            }
            unZipper zip = new unZipper();
            bool zipCheck = false;
            try
            {
                // zipParser processes every zip in the polling directory, not only the one just
                // downloaded, and its result decides whether conversion runs.
                zipCheck = zip.zipParser();
            }
            catch (Exception ex)
            {
                sharedMethods.logger("ERROR: Failed to unzip file from Windchill" + "\r\n" + ex.ToString());
            }
            if (zipCheck)
            {
                // The false argument, unlike the true used after a saved search, selects this
                // download path in jsonXmler together with the web-API XSLT.
                return sharedMethods.jsonXmler(false, CfgParser.getInstance().GetConfigoptionAsString("gtl_dataimporter_wc_webapi_xslt").Trim(' ', '\t', '\r', '\n'));
            }
            else
            {
                return false;
            }
        }
    }
}
