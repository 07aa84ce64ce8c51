using GT_DBC;
using System;
using System.IO;
using System.Reflection;
using RENNELIO.UI;


namespace GT_DBC
{
    ///
    /// HelpUtil - helper for contexthelp if button pressed
    /// 
    /// EDIT IF NEEDED!
    /// if new html help needed, please change here
    /// 
    public static class GTHelpUtil
    {

        #region public variables

        public static string browser = string.Empty;

        #endregion


        #region interface



        /// Method creating the help file and
        /// gives back the query string for later call
        public static String helpGen(bool inOrout, String helpfile, String _index, String _query)
        {

            String helpPath = "";

            // The language follows the De check box of a newly built settings menu; unchecked
            // means the English help folder.
            if ((new GTSettingsMenu()).De.IsChecked)
            {
                helpPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), helpfile + "\\de");
            }
            else
            {
                helpPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), helpfile + "\\en");
            }

            string result = Path.Combine(helpPath, _index);

            // UriBuilder turns the local path into a file URI so the query (e.g. "contextid=2200")
            // can be attached after the page name.
            UriBuilder uriBuilder = new UriBuilder(result);
            uriBuilder.Query = _query;
            Uri urii = uriBuilder.Uri;

            // The browser lookup runs only when inOrout is false; otherwise browser keeps whatever
            // an earlier call stored, empty if none.
            if (!inOrout)
            {
                browser = GTAssocBrowserFinder.AssocQueryString(GTAssocBrowserFinder.AssocStr.Executable, result);
            }

            // Uri.ToString gives spaces unescaped, so they are put back as %20 to keep the address
            // one argument.
            return urii.ToString().Replace(" ", "%20");

        }

        //Starting the html file with the selected query
        public static void htmlHelp(String _final)
        {
            // Relies on browser having been filled by an earlier helpGen call with inOrout false.
            System.Diagnostics.Process.Start(browser, _final);
        }


        #endregion

    }
}
