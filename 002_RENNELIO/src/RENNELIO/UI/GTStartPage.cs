using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using GT_DBC;

namespace RENNELIO.UI
{
    /// <summary>
    /// GT_DBC starting page with fullscreen browser for help.
    /// Added tool for table updating threw selected folder in sidebar
    /// </summary>
    public partial class GTStartPage
    {

        #region public region

        /// <summary>
        /// One grid row per database file; the properties raise no change notifications, so the
        /// grid has to be refreshed after edits.
        /// </summary>
        public class Tables
        {

            public string path { get; set; }
            public string folderPath { get; set; }
            public string name { get; set; }
            public string typ { get; set; }
            public string currentVersion { get; set; }
            public string newVersion { get; set; }
            public Boolean replace { get; set; }
            public Boolean IsEnabled { get; set; }

        }

        public const string help = "GT_DBC_help";
        public const string index = "gtdbc_usage_inline.html";
        public const string query = "contextid=2200";

        //allows setting of a language by GT main handler
        public static string lang { get; set; } = "german";
        /// <summary>
        /// When set before the page is built, this folder is scanned at start and, with updOnStart,
        /// updated at once.
        /// </summary>
        public static string starTarg { get; set; } = "";
        public static bool updOnStart { get; set; } = false;


        #endregion

        #region private region

        public static string dbFile = string.Empty;

        private ObservableCollection<Tables> tableView = new ObservableCollection<Tables>();
        /// <summary>
        /// Static and shared by all page instances; cleared at the start of every scan.
        /// </summary>
        private static List<string> all = new List<string>();

        #endregion


        /// <summary>
        /// Constructor for StartPage
        /// </summary>
        public GTStartPage()
        {
            InitializeComponent();

            if (GTStartPage.lang == "german")
            {
                RENNELIO.i18n.GTLangUtil.SwitchLanguage("De");
            }
            else
            {
                RENNELIO.i18n.GTLangUtil.SwitchLanguage("En");
            }


            // Sent before this page registers, so the page does not receive its own message;
            // open() is called directly instead.
            Messenger.Default.Send(new GTLangChangedMessage());
            this.open();
            if (!string.IsNullOrWhiteSpace(starTarg))
            {
                 Address.Text = starTarg;
                 // tablebuilder scans Address.Text, not its argument, so the text box must be
                 // filled first.
                 tablebuilder(starTarg);
            }
            if (updOnStart)
            {
                // Updates only the rows just listed; without a start folder the list is empty and
                // nothing runs.
                UpdateTables();
            }


            // Registered with a weak reference, so the messenger does not keep the page alive.
            Messenger.Default.Register<GTLangChangedMessage>(this, this.ReloadSiteMenu, false);

        }

        
        /// <summary>
        /// Eventhandler for button to choose folder
        /// After folder is choosen, run tablebuilder with choosen folder
        /// Need error catching for cancel button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickBrowser_Click(object sender, RoutedEventArgs e)
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();

            dialog.IsFolderPicker = true;
            // The dialog result is not checked; any exception from reading the choice or scanning
            // is swallowed and the list stays as it was.
            dialog.ShowDialog();
            try
            {
                if (!string.IsNullOrWhiteSpace(dialog.FileName))
                {
                    Address.Text = dialog.FileName;
                    tablebuilder(dialog.FileName); //runs tablebuilder with given Path
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Method for Messenger - reload site from messenger callback
        /// </summary>
        /// <param name="obj"></param>
        public void ReloadSiteMenu(object obj)
        {
            this.open();
        }


        /// <summary>
        /// Method to load correct help pages threw language setting
        /// </summary>
        public void open()
        {
            if ((new GTSettingsMenu()).De.IsChecked)
            {
                webBrowser.Navigate(Path.GetFullPath(Path.Combine(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)), help + "\\de\\" + index)));
            }
            else
            {
                webBrowser.Navigate(Path.GetFullPath(Path.Combine(Path.GetFullPath(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location)), help + "\\en\\" + index)));
            }

        }

        /// <summary>
        /// UI element builder for GT_DBC
        /// </summary>
        /// <param name="fileName"></param>
        public void tablebuilder(string fileName) //replaces List<string> all with argument for new UI
        {

            tableView.Clear();
            all.Clear();



            // Scans Address.Text; .sqlite files are gathered first, then .db files.
            GetFiles(ref all, Address.Text, "*.sqlite");

            GetFiles(ref all, Address.Text, "*.db");

            // The argument only replaces the text after the scan.
            Address.Text = fileName;


            foreach (string s in all)
            {
                Tables obj = new Tables();
                obj.path = s;
                obj.name = Path.GetFileName(obj.path);
                // Shows the folder relative to the chosen root, e.g. "C:\data\a" under "C:\data"
                // becomes "...\a".
                obj.folderPath = Path.GetDirectoryName(obj.path).Replace(Address.Text, "...");

                obj = GT_DBC_SQLiteReader.readDb(obj);

                if (!string.IsNullOrEmpty(obj.typ))
                {
                    tableView.Add(obj);
                    // Any textual difference enables and pre-ticks the update; equal strings lock
                    // the row.
                    if (obj.currentVersion != obj.newVersion)
                    {
                        obj.replace = true;
                        obj.IsEnabled = true;
                    }
                    else
                    {
                        obj.IsEnabled = false;
                    }

                }



            }

            tableGrid.DataContext = tableView;
        }

        /// <summary>
        /// Handler for "GO" button - call tables update with Address textbox PATH
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KeyBrowser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(Address.Text))
                {
                    tablebuilder(Address.Text); //runs tablebuilder with given Path
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Handler for datagrid SelectedCellsChanged event
        /// Taking bool - change selected cell between true and false
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tableGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dataGrid = (DataGrid)sender;
            
            if (tableGrid.SelectedItem == null)
            {

                return;
            }


            // A click on any cell of an enabled row toggles replace.
            Tables row = (Tables)tableGrid.SelectedItem;
            
            //only change selection if replacement possible
            if(row.IsEnabled)
            {
                if (row.replace)
                {
                    row.replace = false;
                }
                else
                {
                    row.replace = true;
                }

                // Needed because Tables raises no change notifications.
                dataGrid.Items.Refresh();

                // Clearing the selection lets a second click on the same row toggle again; it
                // re-enters this handler, which returns at the null check.
                tableGrid.SelectedItem = null; // dont select entire row, reset after selection

            }
            

            
        }

        /// <summary>
        /// Handler for "Table Update" button event
        /// Calling UpdateTables method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Update_Click(object sender, RoutedEventArgs e)
        {
            UpdateTables();
        }

        /// <summary>
        /// Method to update given database ("sqlite") files if allowed via db_update.xml
        /// </summary>
        private void UpdateTables()
        {
            string xmlPath = Path.GetFullPath(Assembly.GetEntryAssembly().Location + "..\\..\\..\\text\\db_update.xml");

            // The catalogue is loaded once and shared by all rows.
            var xmlUpdate = XElement.Load(xmlPath);

            foreach (Tables obj in tableView) //compare and take new version prepared from SQLReader
            {
                try
                {

                    
                    

                    //opening XML file to extract update commands
                    XmlDocument xmlFile = new XmlDocument();

                    xmlFile.Load(xmlPath);


                    //update files marked for update only
                    if (obj.replace == true && obj.IsEnabled)
                    {

                        // Split version strings at "." and convert to int for comparison
                        var currentVersion = obj.currentVersion.Split('.').Select(int.Parse).ToList();
                        // Each dot-separated part must be an integer; otherwise the row-level
                        // catch skips this file.
                        var newVersion = obj.newVersion.Split('.').Select(int.Parse).ToList();


                        // "/root/" + obj.typ > correct node to take xml code to sqlite update
                        foreach (XElement node in xmlUpdate.Descendants())
                        {
                            if (node.Name.LocalName == obj.typ)
                            {
                                // "magic" -> Query for attribute "no" for exact update to version
                                // current version < XML version -> update

                                foreach (XElement nextNode in node.Descendants())
                                {
                                    if (!String.IsNullOrEmpty((string)nextNode.Attribute("no")))
                                    {
                                        var xmlVer = nextNode.Attribute("no").Value.Split('.').Select(int.Parse).ToList();

                                        // Only major and minor count, e.g. 2.3 gives 20003 and
                                        // 2.10 gives 20010, so 2.3 is older; a version with a
                                        // single part throws and the row is skipped.
                                        if (currentVersion[0]*10000+currentVersion[1] < xmlVer[0] * 10000 + xmlVer[1])
                                        {

                                            // inner Descend loop to descend version update number
                                            foreach (XElement innerNode in nextNode.Descendants())
                                            {

                                                try
                                                {
                                                    // A failing statement is ignored and the next one
                                                    // still runs.
                                                    GT_DBC_SQLiteReader.tableUpdater(obj.path, innerNode.Value.ToString());
                                                }
                                                catch (Exception) { }  // empty lines in xml may fail, continue with next command
                                            }

                                        }

                                    }

                                }

                                
                            }
                        }

                    }


                }
                catch
                {

                }
            }


            // The rescan reads versions back from the files, so updated rows become locked.
            tablebuilder(Address.Text); //refresh SQL view

        }

        /// <summary>
        /// If enter key pressed while in address box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Address_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == System.Windows.Input.Key.Return && !string.IsNullOrWhiteSpace(Address.Text))
            {
                try
                {
                    tablebuilder(Address.Text);
                }
                catch { }

            }

        }




        #region private methods

        /// <summary>
        /// Method takes a List of strings [by ref] and takes all files of "our" pattern - starting with [path]
        /// *NOT CALLING DIRECTORIES THAT CONTAIN "$"!!!
        /// </summary>
        /// <param name="all"></param>
        /// <param name="path"></param>
        /// <param name="pattern"></param>
        private void GetFiles(ref List<string> all, string path, string pattern)
        {
            // A path containing "$" is skipped together with all of its subfolders.
            if (!path.Contains("$"))
            {
                // Recursing by hand means an unreadable folder drops only its own subtree; files
                // added before the failure remain.
                try
                {
                    all.AddRange(Directory.GetFiles(path, pattern, SearchOption.TopDirectoryOnly));
                    foreach (string d in Directory.GetDirectories(path))
                    {
                        GetFiles(ref all, d, pattern);
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        #endregion






    }










}
