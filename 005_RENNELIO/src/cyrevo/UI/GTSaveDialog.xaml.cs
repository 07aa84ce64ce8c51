/*
 * Shows the configuration options whose effective value differs between layers, lets the user
 * filter them, and writes the chosen values back to per-layer config files. The constructor runs
 * ChangeObsAll, which turns each visible option's value history into one ChangedCfgOs row per
 * layer and fills ChangeObs. Both grids bind to that collection: one shows all rows, the other
 * only deleted, editor-set or non-last-source rows. The search box and three combo boxes all lead
 * to FilterEvent, which puts a filter predicate on the collection view. Save_Click walks the path
 * layers, builds gt_main.cfg and gt_modules.cfg text with FillCfg, compares it with the files on
 * disk through CfgTest, zips the old files before replacing them, then refreshes and closes the
 * flyout.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static RENNELIO.UI.GTStartPage;


namespace cyrevo.UI
{
    // Declared inside the namespace so that it wins over the namespace cyrevo.Messages.
    using Messages = RENNELIO.Messages;

    /// <summary>
    /// Interaktionslogik für GTSaveDialog.xaml
    /// </summary>

    public partial class GTSaveDialog : UserControl
    {
        /// <summary>
        /// Prefix for the timestamped backup folder and zip that Save_Click creates in a layer
        /// directory before replacing its cfg files.
        /// </summary>
        private const string oldCfg = "gt_old_cfg_";
        /// <summary>
        /// One row per option and layer where the option has a value. ChangeObsAll fills it once;
        /// both grids share it, and Save_Click selects rows from it by Layer and Target.
        /// </summary>
        private readonly ObservableCollection<ChangedCfgOs> ChangeObs = new ObservableCollection<ChangedCfgOs>();


        /// <summary>
        /// Used for assigning colum //// PATH /////
        /// </summary>
        private List<string> layers = new List<string>();
        /// <summary>
        /// History entries of gt_conf_unit without those from the unit, project and user layers;
        /// ChangeObsAll takes the last non-deleted one as the effective unit path.
        /// </summary>
        private List<Tuple<string, string, string>> unitPath = new List<Tuple<string, string, string>>();
        /// <summary>
        /// Same for gt_conf_project, excluding only project and user layer entries.
        /// </summary>
        private List<Tuple<string, string, string>> projectPath = new List<Tuple<string, string, string>>();
        /// <summary>
        /// Same for gt_conf_user, excluding only user layer entries.
        /// </summary>
        private List<Tuple<string, string, string>> userPath = new List<Tuple<string, string, string>>();
        /// <summary>
        /// Effective value of each of the three gt_conf_ path options; it is only written to the
        /// log at the end of ChangeObsAll.
        /// </summary>
        private readonly Dictionary<string, string> finalPaths = new Dictionary<string, string>();


        /// <summary>
        /// Lowercased search text; an empty value matches every row, because Contains("") is true.
        /// </summary>
        private string searchFilter = "";
        /// <summary>
        /// Name prefix required by the module filter; an empty prefix lets every name through.
        /// </summary>
        private string moduleStartAbbr = string.Empty;
        private int modulFilter;
        /// <summary>
        /// False until the search box first gets focus; while false, text changes are not taken
        /// into searchFilter, and the next focus empties the box.
        /// </summary>
        private bool searchTruth = false;
        /// <summary>
        /// Counts FilterEvent calls; only once the count passes three does the view switch from the
        /// change grid to the full save grid.
        /// </summary>
        private int counter = 0;
        /// <summary>
        /// The rows must exist before the grids are bound, so ChangeObsAll runs before the
        /// DataContext assignments.
        /// </summary>
        public GTSaveDialog()
        {
            InitializeComponent();
            ChangeObsAll();
            saveGrid.DataContext = ChangeObs;
            // A deferred LINQ query rather than a copy: it is evaluated over ChangeObs when
            // enumerated and yields only deleted values, values set in the editor, and values
            // whose source is flagged _notlast.
            changeGrid.DataContext = ChangeObs.Where(x => x.Source.Equals("<deleted>")
                                                            || x.Source.Equals("ConfEditor")
                                                            || x.OtherSource);
        }

        /// <summary>
        /// Fills all visible cfg-options, that differ from next path beyond
        /// </summary>
        private void ChangeObsAll()
        {
            // Each history tuple is read as (value, source, layer): Item1 becomes the value, Item2
            // decides Source and Target, Item3 is the layer name. Options without history add no
            // rows.
            foreach (var item in ConfigOptions.Collection.Where(n => n.Hidden == false))
            {
                if (item.HistoryVal.Count > 0)
                {
                    switch (item.Name)
                    {
                        case "gt_conf_unit":
                            {
                                unitPath.AddRange(item.HistoryVal.Where(x => x.Item3.ToLower() != "unit" && x.Item3.ToLower() != "project" && x.Item3.ToLower() != "user"));
                                // Last with a predicate throws InvalidOperationException when no
                                // entry other than "<deleted>" remains, and Add throws if the same
                                // option name comes twice.
                                finalPaths.Add("gt_conf_unit", (GTPathBuilder.AmperCenter(unitPath.Last(x => x.Item2 != "<deleted>").Item1)).ToLower());
                                break;
                            }
                        case "gt_conf_project":
                            {
                                projectPath.AddRange(item.HistoryVal.Where(x => x.Item3.ToLower() != "project" && x.Item3.ToLower() != "user"));
                                finalPaths.Add("gt_conf_project", (GTPathBuilder.AmperCenter(projectPath.Last(x => x.Item2 != "<deleted>").Item1.ToLower())));
                                break;
                            }
                        case "gt_conf_user":
                            {
                                userPath.AddRange(item.HistoryVal.Where(x => x.Item3.ToLower() != "user"));
                                finalPaths.Add("gt_conf_user", (GTPathBuilder.AmperCenter(userPath.Last(x => x.Item2 != "<deleted>").Item1).ToLower()));
                                break;
                            }
                    }

                    // layers keeps the first-seen order of layer names across all options
                    // processed so far, so the rows of later options follow that order.
                    foreach (var layer in item.HistoryVal)
                    {
                        if (!layers.Contains(layer.Item3))
                        {
                            layers.Add(layer.Item3);
                        }

                    }

                    foreach (var cfgLayer in layers)
                    {
                        // Because layers grows across options, it can hold names this option
                        // lacks; those are skipped here.
                        if (item.HistoryVal.Any(x => x.Item3 == cfgLayer))
                        {
                            ChangedCfgOs tempClass = new ChangedCfgOs();
                            // Picks the newest history entry for this layer; LastIndexOf on that
                            // result yields the same entry.
                            var tempTuple = item.HistoryVal[item.HistoryVal.LastIndexOf(item.HistoryVal.Last(x => x.Item3 == cfgLayer))];
                            // A layer name found in GTCfgFiler.pathLvl is just uppercased.
                            // Otherwise "envvars" gets the translated EnvVars label, "default"
                            // becomes "DEFAULT", and anything else gets the translated substitute
                            // label, all uppercased. The LayerBox filter and Save_Click compare
                            // against these labels.
                            tempClass.Layer = !GTCfgFiler.pathLvl.Contains(tempTuple.Item3.ToLower()) ? tempTuple.Item3.ToLower().Equals("envvars") ? RENNELIO.i18n.GTLangUtil.GetTranslation("ConfEditor_EnvVars").ToUpper() : tempTuple.Item3.ToLower().Equals("default") ? "DEFAULT" : RENNELIO.i18n.GTLangUtil.GetTranslation("SDLang_Substitute").ToUpper() : tempTuple.Item3.ToUpper();


                            switch (tempTuple.Item2)
                            {
                                case "<deleted>":
                                    {
                                        // A deleted value has no file as Target, so Save_Click
                                        // writes no line for it.
                                        tempClass.Target = "<deleted>";
                                        tempClass.Source = "<deleted>";
                                        break;
                                    }
                                case "ConfEditor":
                                    {
                                        // Values set in the editor go to gt_main.cfg for names
                                        // starting with "gt_" and to gt_modules.cfg otherwise, the
                                        // same split the not-in-use section of Save_Click uses.
                                        tempClass.Target = item.Name.StartsWith("gt_") ? "gt_main.cfg" : "gt_modules.cfg";
                                        tempClass.Source = "ConfEditor";
                                        break;
                                    }
                                default:
                                    {
                                        tempClass.Source = tempTuple.Item2.Replace("_notlast", "").EndsWith(".cfg") ?
                                                    Path.GetFileName(tempTuple.Item2.Replace("_notlast", "")) :
                                                        tempTuple.Item2.EndsWith(".txt") ? Path.GetDirectoryName(tempTuple.Item2).
                                                                                                   Split(System.IO.Path.DirectorySeparatorChar).Last() + "\\" + Path.GetFileName(tempTuple.Item2) :
                                                                                                    tempTuple.Item2;
                                        // Only rows on a path layer get a cfg file as Target; the
                                        // others keep their Source as Target, so Save_Click does
                                        // not write them.
                                        tempClass.Target = GTCfgFiler.pathLvl.Contains(tempTuple.Item3.ToLower()) ? (item.Name.StartsWith("gt_") ? "gt_main.cfg" : "gt_modules.cfg") : tempClass.Source;
                                        break;
                                    }
                            }
                            tempClass.Name = item.Name;
                            tempClass.Value = tempTuple.Item1;
                            // Marks values whose source carries the _notlast suffix; these rows
                            // appear in the change grid and under change filters 1 and 4.
                            tempClass.OtherSource = tempTuple.Item2.EndsWith("_notlast");
                            // Copies this layer's alternative values so that FillCfg can add them
                            // as commented lines.
                            tempClass.AltValList.AddRange(item.AltColByLayer(cfgLayer.ToLower()));
                            ChangeObs.Add(tempClass);
                        }

                    }
                }
            }
            GTLog.Logger("********************** Final relevant paths: *****************************");
            foreach (var path in finalPaths.Keys)
            {
                GTLog.Logger($"{path}={finalPaths[path]}");
            }
        }

        #region searchfilter
        /// <summary>
        /// The first focus clears whatever the box held before; later focuses keep the text.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!searchTruth)
            {
                SearchBox.Text = string.Empty;
            }
            searchTruth = true;

        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Before the first focus, the text is not used as search text, though the filter still
            // runs again.
            if (searchTruth)
            {
                searchFilter = SearchBox.Text.ToLower();
            }
            FilterEvent();
        }

        private void FilterEvent()
        {
            // Every filter change adds to the counter, including the changes FilterClearer makes
            // itself.
            counter++;
            if (counter > 3)
            {
                changeGrid.Visibility = Visibility.Collapsed;
                saveGrid.Visibility = Visibility.Visible;
            }
            // There is nothing to filter until the grid exists and has an items source.
            if (saveGrid == null || saveGrid.ItemsSource == null)
            {
                return;
            }
            ICollectionView dataView = CollectionViewSource.GetDefaultView(saveGrid.ItemsSource);

            // With every selector at its first entry and no search text, the filter is removed and
            // every row shows.
            if (ModuleFilterBox.SelectedIndex == 0 && string.IsNullOrWhiteSpace(searchFilter) && ChangeBox.SelectedIndex == 0 && LayerBox.SelectedIndex == 0)
            {
                dataView.Filter = null;
            }
            else
            {
                dataView.Filter = o =>
                {
                    // A row is tested in three stages: change kind and name prefix, then search
                    // text, then layer.
                    ChangedCfgOs x = o as ChangedCfgOs;
                    if (x == null)
                    {
                        return false; // shouldn't happen
                    }
                    else
                    {
                        // ChangeBox: 1 = deleted, editor or _notlast rows (the change grid's set),
                        // 2 = editor only, 3 = deleted only, 4 = _notlast only; any other index
                        // accepts rows with a non-empty Source. The name must also start with
                        // moduleStartAbbr, ignoring case.
                        if ((ChangeBox.SelectedIndex.Equals(1) ? x.Source.Equals("<deleted>") || x.Source.Equals("ConfEditor") || x.OtherSource : ChangeBox.SelectedIndex.Equals(2) ? x.Source.Equals("ConfEditor") : ChangeBox.SelectedIndex.Equals(3) ? x.Source.Equals("<deleted>") : ChangeBox.SelectedIndex.Equals(4) ? x.OtherSource : x.Source.Any()) && x.Name.ToLower().StartsWith(moduleStartAbbr.ToLower()))
                        {
                            // The search text may match the name, value, layer label or shortened
                            // source, all compared in lower case.
                            if (x.Name.ToLower().Contains(searchFilter) || x.Value.ToLower().Contains(searchFilter) || x.Layer.ToLower().Contains(searchFilter) || x.Source.ToLower().Contains(searchFilter))
                            {
                                // LayerBox: 1 = any layer but default, 2 = rows targeting a .cfg
                                // file, 3 = default only, 4 = substitute label, 5 = EnvVars label,
                                // 6 to 9 = APP, UNIT, PROJECT, USER; otherwise any non-empty
                                // layer. Labels 4 and 5 are compared with the current translation,
                                // as ChangeObsAll built them.
                                return LayerBox.SelectedIndex.Equals(1) ? !x.Layer.ToLower().Equals("default") :
                                       LayerBox.SelectedIndex.Equals(2) ? x.Target.ToLower().EndsWith(".cfg") :
                                       LayerBox.SelectedIndex.Equals(3) ? x.Layer.ToLower().Equals("default") :
                                       LayerBox.SelectedIndex.Equals(4) ? x.Layer.ToLower().Equals(RENNELIO.i18n.GTLangUtil.GetTranslation("SDLang_Substitute").ToLower()) :
                                       LayerBox.SelectedIndex.Equals(5) ? x.Layer.ToLower().Equals(RENNELIO.i18n.GTLangUtil.GetTranslation("ConfEditor_EnvVars").ToLower()) :
                                       LayerBox.SelectedIndex.Equals(6) ? x.Layer.Equals("APP") :
                                       LayerBox.SelectedIndex.Equals(7) ? x.Layer.Equals("UNIT") :
                                       LayerBox.SelectedIndex.Equals(8) ? x.Layer.Equals("PROJECT") :
                                       LayerBox.SelectedIndex.Equals(9) ? x.Layer.Equals("USER") : x.Layer.Any();
                            }
                        }
                        // Rows failing the change kind, name prefix or search text are hidden.
                        return false;
                    }
                };
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            FilterClearer();
        }

        private void FilterClearer()
        {
            // Resetting searchTruth lets the next focus empty the box again.
            searchTruth = false;
            // Setting the text and the indices may raise their change handlers, each running
            // FilterEvent before the final call below.
            SearchBox.Text = string.Empty;
            ModuleFilterBox.SelectedIndex = 0;
            LayerBox.SelectedIndex = 0;
            ChangeBox.SelectedIndex = 0;


            searchFilter = string.Empty;
            modulFilter = 0;
            FilterEvent();

        }
        #endregion


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // save turns false when any layer throws; badLvl maps gt_conf_<layer> to its directory
            // for the error message.
            bool save = true;
            Dictionary<string, string> badLvl = new Dictionary<string, string>();
            var message = string.Empty;
            string finalMessage = string.Empty;
            // Each layer in GTCfgFiler.pathLvl has its own directory, resolved from its
            // gt_conf_<layer> option.
            foreach (var lvl in GTCfgFiler.pathLvl)
            {
                List<string> usedCfgOnLayer = new List<string>();
                string layerPath;
                // These hold the latest FillCfg result while the loop runs, later the full file
                // text, or stay empty when that file is not due.
                string cfgMainFill = string.Empty;
                string cfgModFill = string.Empty;

                layerPath = GTPathBuilder.PathChecker("gt_conf_" + lvl);
                string cfgMain= Path.Combine(layerPath, "gt_main.cfg");
                string cfgMod = Path.Combine(layerPath, "gt_modules.cfg");
                bool mainFlag = false;
                bool modFlag = false;
                try
                {
                    //creating string options, so both cfgs can be filled only once
                    StringBuilder sb = new StringBuilder();
                    StringBuilder sm = new StringBuilder();
                    // Headers open each file but never set the flags, so a layer with no rows and
                    // no alternatives writes nothing.
                    sb.Append(";*** gt_main.cfg ***\r\n\r\n");
                    sm.Append(";*** gt_modules.cfg ***\r\n\r\n");


                    // Rows are matched by the uppercased layer name, the label ChangeObsAll gives
                    // to path layers.
                    foreach (var item in ChangeObs.Where(y => y.Layer.Equals(lvl.ToUpper())))
                    {
                        if (item.Target.Equals("gt_main.cfg"))
                        {
                            // FillCfg's output always holds at least the name=value line, so any
                            // row targeting this file sets the flag.
                            cfgMainFill = FillCfg(item);
                            if (!string.IsNullOrWhiteSpace(cfgMainFill))
                            {
                                mainFlag = true;
                            }
                            sb.Append(cfgMainFill);
                            item.AltValList.Clear();
                            // Records names already written on this layer.
                            usedCfgOnLayer.Add(item.Name);
                        }
                        else if (item.Target.Equals("gt_modules.cfg"))
                        {
                            cfgModFill = FillCfg(item);
                            if (!string.IsNullOrWhiteSpace(cfgModFill))
                            {
                                modFlag = true;
                            }
                            sm.Append(cfgModFill);
                            item.AltValList.Clear();
                            usedCfgOnLayer.Add(item.Name);
                        }
                    }

                    //taking all cfg-options that are not in use on this layer but differ from next layer beyond 
                    sb.Append("\r\n;*** Not in use/Nicht verwendet: ***\r\n\r\n");
                    sm.Append("\r\n;*** Not in use/Nicht verwendet: ***\r\n\r\n");
                    foreach (var item in ConfigOptions.Collection.Where(n => !n.Name.Equals(usedCfgOnLayer.Any())))
                    {
                        if (usedCfgOnLayer.Contains(item.Name))
                        {
                            item.AltColByLayer(lvl).Clear();
                        }
                        // Each alternative left for this layer becomes a commented line, in
                        // gt_main.cfg for names starting with "gt_" and in gt_modules.cfg
                        // otherwise, and marks that file as due.
                        if ((item.AltColByLayer(lvl)).Any())
                        {
                            foreach (var altItem in item.AltColByLayer(lvl))
                            {
                                if (altItem.CfgName.StartsWith("gt_"))
                                {
                                    sb.Append($";{altItem.CfgName}={altItem.CfgValue}\r\n");
                                    mainFlag = true;
                                }
                                else
                                {
                                    sm.Append($";{altItem.CfgName}={altItem.CfgValue}\r\n");
                                    modFlag = true;
                                }
                            }
                        }
                    }

                    // Only a due file gets the built text; otherwise its fill stays empty.
                    if (mainFlag)
                    {
                        cfgMainFill = sb.ToString();
                    }
                    sb.Clear();
                    if (modFlag)
                    {
                        cfgModFill = sm.ToString();
                    }
                    sm.Clear();

                    // A missing directory is created only when a file is due; otherwise the layer
                    // is skipped entirely.
                    if (!Directory.Exists(layerPath))
                    {
                        try
                        {
                            if (mainFlag || modFlag)
                            {
                                Directory.CreateDirectory(layerPath);
                                CfgCreate(cfgMain, mainFlag, cfgMainFill);
                                CfgCreate(cfgMod, modFlag, cfgModFill);
                            }
                            else
                            {
                                continue;
                            }
                        }
                        catch (Exception ex)
                        {
                            // A creation failure ends the whole save here, so later layers are not
                            // written and the flyout is not closed.
                            MessageBox.Show($"ERROR: {layerPath} is not valid. GENIUS TOOLS Configuration Utility was not able to create it. You may try to create said folder by yourself, check your writing permissions or define another path for gt_conf_{lvl}");
                            GTLog.Logger($"ERROR: The definition of gt_conf_{lvl} is flawed and GENIUS TOOLS Configuration Utility was not able to create {layerPath}" +
                                               $"{Environment.NewLine}Please check probable changes at gt_conf_{lvl}{Environment.NewLine}" +
                                               $"FULL ERROR MESSAGE:{Environment.NewLine}{Environment.NewLine}{ex}");
                            return;
                        }
                    }

                    //if the selected Path already exists, gt_main.cfg & gt_modules.cfg will be written and the old ones zipped...
                    mainFlag = CfgTest(cfgMain, cfgMainFill);
                    // From here the flags mean that the file differs from disk; CfgTest also
                    // deletes an unchanged file whose new content is blank.
                    modFlag = CfgTest(cfgMod, cfgModFill);
                    // Besides changed files, any other gt_*.cfg in the directory also triggers a
                    // backup; those extra files are deleted after it.
                    if (mainFlag || modFlag || Directory.GetFiles(layerPath).Any(f => Path.GetFileName(f).StartsWith("gt_") && Path.GetFileName(f).EndsWith(".cfg") && !Path.GetFileName(f).Equals("gt_main.cfg") && !Path.GetFileName(f).Equals("gt_modules.cfg")))
                    {
                        var date = DateTime.Now;
                        // The timestamp is DateTime.Now in the current culture, with dots, colons,
                        // slashes and spaces removed so it can form part of a file name.
                        string currDate = date.ToString().Replace(".", string.Empty).Replace(":", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty);
                        try
                        {
                            // While a zip or folder with this stamp already exists, the loop waits
                            // a second and takes a new stamp until the name is free.
                            while (File.Exists(Path.Combine(layerPath, oldCfg + currDate + ".zip")) || Directory.Exists(Path.Combine(layerPath, oldCfg + currDate)))
                            {
                                Thread.Sleep(1000);
                                date = DateTime.Now;
                                currDate = date.ToString().Replace(".", string.Empty).Replace(":", string.Empty).Replace("/", string.Empty).Replace(" ", string.Empty);
                            }


                            // All gt_*.cfg files, including the two about to be replaced, are
                            // copied into a folder; the folder is zipped and then removed.
                            Directory.CreateDirectory(Path.Combine(layerPath, oldCfg + currDate));
                            foreach (var file in Directory.GetFiles(layerPath).Where(a => Path.GetFileName(a).StartsWith("gt_") && Path.GetFileName(a).EndsWith(".cfg")))
                            {
                                File.Copy(Path.Combine(layerPath, Path.GetFileName(file)), Path.Combine(layerPath, oldCfg + currDate, Path.GetFileName(file)));
                            }
                            ZipFile.CreateFromDirectory(Path.Combine(layerPath, oldCfg + currDate), Path.Combine(layerPath, oldCfg + currDate + ".zip"));
                            Directory.Delete(Path.Combine(layerPath, oldCfg + currDate), true);
                            foreach (var file in Directory.GetFiles(layerPath).Where(a => !Path.GetFileName(a).Equals("gt_main.cfg") && !Path.GetFileName(a).Equals("gt_modules.cfg") && Path.GetFileName(a).StartsWith("gt_") && Path.GetFileName(a).EndsWith(".cfg")))
                            {
                                File.Delete(Path.Combine(layerPath, Path.GetFileName(file)));
                            }
                            // Only files whose content differs are deleted; unchanged ones stay as
                            // they are.
                            if (mainFlag)
                            {
                                File.Delete(cfgMain);
                            }
                            if (modFlag)
                            {
                                File.Delete(cfgMod);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A backup failure is logged, and the new files are still written
                            // below.
                            GTLog.Logger($"ERROR: Unable to Zip old CFG-Files" + ex);
                        }

                        // CfgCreate writes only when the flag is set and the text is not blank, so
                        // a file whose new text is blank stays deleted.
                        CfgCreate(cfgMain, mainFlag, cfgMainFill);
                        CfgCreate(cfgMod, modFlag, cfgModFill);
                    }
                }
                catch
                {
                    // Any other exception for this layer marks it as failed, and the loop goes on
                    // with the next layer.
                    save = false;
                    badLvl.Add("gt_conf_" + lvl, layerPath);
                }
            }

            if (save)
            {
                // On success a new save dialog is sent to the top flyout; the close message
                // further down follows in both outcomes.
                Messenger.Default.Send(new Messages.GTShowFlyout(Messages.GTShowFlyout.GTFlyoutPosition.Top, true, new GTSaveDialog(), null, true));
            }
            else //Safe Fail!!!
            {
                // Joins the failed option names with commas and " & " before the last. Example:
                // gt_conf_unit and gt_conf_user first give " gt_conf_unit, ", which is trimmed and
                // extended to " gt_conf_unit & gt_conf_user "; a single entry gives " gt_conf_unit
                // ".
                StringBuilder sb = new StringBuilder();
                foreach (var key in badLvl.Keys)
                {
                    if (key != badLvl.Keys.Last())
                    {
                        sb.AppendFormat(" {0}, ", key);
                    }
                    else
                    {
                        if (badLvl.Count == 1)
                        {
                            sb.AppendFormat(" {0} ", key);
                        }
                        else
                        {
                            message = sb.ToString().TrimEnd(',', ' ');
                            sb.Clear();
                            sb.AppendFormat("{0}", message);
                            sb.AppendFormat(" & {0} ", key);
                        }
                    }
                }
                message = sb.ToString();
                sb.Clear();
                foreach (var key in badLvl.Keys)
                {
                    // Lists the directories one per line. The last one is found by value; entries
                    // before it end with a comma, which is trimmed before " &" and the last entry
                    // are added.
                    if (badLvl[key] != badLvl.Values.Last())
                    {
                        sb.AppendFormat("\r\n- {0},", badLvl[key]);
                    }
                    else
                    {
                        if(badLvl.Count ==1)
                        {
                            sb.AppendFormat("\r\n{0}", badLvl[key]);
                        }
                        else
                        {
                            finalMessage = sb.ToString().TrimEnd(',');
                            sb.Clear();
                            sb.AppendFormat("{0}", finalMessage);
                            sb.AppendFormat(" &\r\n- {0} ", badLvl[key]);
                        }
                    }
                }
                finalMessage = sb.ToString();
                sb.Clear();
                Messenger.Default.Send(new Messages.GTAskUserMessage(RENNELIO.i18n.GTLangUtil.GetTranslation("SaveDialog_SaveFail")+"\r\n"+finalMessage, 
                                                                            RENNELIO.i18n.GTLangUtil.GetTranslation("SaveDialog_CheckChanges")+message,
                                                                            MessageDialogStyle.Affirmative, null, null));
                // Resetting save lets the refresh and the flyout close run after the failure
                // notice too.
                save = true;
            }
            if (save)
            {
                // ReFresh is reached through the static import of GTStartPage.
                ReFresh(refresh: true);
                Messenger.Default.Send(new Messages.GTShowFlyout(Messages.GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
            }
        }



        /// <summary>
        /// Fills CfgMain and CfgModul
        /// </summary>
        private string FillCfg(ChangedCfgOs x)  //May never make any changes here, since it would alter every Layer!!!
        {
            // Writes the row's name=value line, then a commented line for each alternative with
            // the same name and a different value. Example: gt_x=1 with alternatives (gt_x,2),
            // (gt_x,1), (gt_y,3) gives "gt_x=1\r\n;gt_x=2\r\n". Every alternative is logged,
            // whether it matches or not.
            StringBuilder sb = new StringBuilder();
            sb.Append($"{x.Name}={x.Value}\r\n");
            if (x.Name.StartsWith("gt_"))
            {
                GTLog.Logger($"Layer: {x.Layer} Main: {x.Name}= {x.Value}");
            }
            else
            {
                GTLog.Logger($"Layer: {x.Layer}Modules: {x.Name}= {x.Value}");
            }

            foreach (var alt in x.AltValList)
            {
                if (x.Name.StartsWith("gt_"))
                {
                    GTLog.Logger($"Layer: {x.Layer} Main: {x.Name}: {alt.CfgName}={alt.CfgValue}");
                }
                else
                {
                    GTLog.Logger($"Layer: {x.Layer} Modules: {x.Name}: {alt.CfgName}={alt.CfgValue}");
                }

                if (alt.CfgName == x.Name && alt.CfgValue != x.Value)
                {
                    sb.Append($";{x.Name}={alt.CfgValue}\r\n");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates Charset = utf-8 config files and fills those data if need be
        /// </summary>
        private void CfgCreate(string path, bool fillFlag, string fillString)
        {
            // Writes nothing unless the file is due and the text has content; otherwise any
            // existing file at path is left untouched.
            if (fillFlag && !string.IsNullOrWhiteSpace(fillString))
            {
                // File.Create creates or truncates the file, so the writer starts on an empty
                // file; a StreamWriter with Encoding.UTF8 writes a byte order mark first.
                File.Create(path).Close();
                using (StreamWriter sr = new StreamWriter(new FileStream(path, FileMode.Open, FileAccess.ReadWrite), Encoding.UTF8))
                {
                    sr.Write(fillString);
                }
            }
        }

        private bool CfgTest(string path, string filler)
        {
            // Returns true when the file has to be rewritten, judged by comparing its current text
            // with the new text.
            string currCfg = string.Empty;
            if (File.Exists(path))
            {
                // A StreamReader with UTF-8 skips the byte order mark that CfgCreate wrote, so an
                // unchanged file compares equal.
                using (StreamReader sr = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.ReadWrite), Encoding.UTF8))
                {
                    currCfg = sr.ReadToEnd();
                }

                if (currCfg != filler)
                {
                    return true;
                }
                else
                {
                    // Identical content that is blank means the file holds nothing, so it is
                    // removed; the method still returns false.
                    if (string.IsNullOrWhiteSpace(filler))
                    {
                        try
                        {
                            File.Delete(path);
                        }
                        catch (Exception e)
                        {
                            GTLog.Logger($"ERROR: " + path + $" doesn't contain any values but GENIUS TOOLS Configuration Utility was unable to delete it.\r\n" + e);
                        }
                    }
                }
            }
            else if (currCfg != filler)
            {
                // For a missing file currCfg is still empty, so it is due only when the new text
                // is non-empty.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closes the flyout without writing anything.
        /// </summary>
        private void SaveCancel_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new Messages.GTShowFlyout(Messages.GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same close message as SaveCancel_Click.
            Messenger.Default.Send(new Messages.GTShowFlyout(Messages.GTShowFlyout.GTFlyoutPosition.Top, false, null, null, true));
        }

        private void ChangeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // As with the other selectors, search text is dropped only while the box has never had
            // focus.
            if (!searchTruth)
            {
                searchFilter = "";
            }
            FilterEvent();
        }

        private void LayerBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!searchTruth)
            {
                searchFilter = "";
            }
            FilterEvent();
        }

        private void ModuleFilterBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!searchTruth)
            {
                searchFilter = "";
            }
            // Index 0 and unknown indices give an empty prefix that matches every name. Prefixes
            // must match exactly, e.g. "gta_x" does not start with "gt_", so index 1 excludes it.
            modulFilter = ModuleFilterBox.SelectedIndex;
            switch (modulFilter)
            {
                case 0:
                    moduleStartAbbr = "";
                    break;
                case 1:
                    moduleStartAbbr = "gt_";
                    break;
                case 2:
                    moduleStartAbbr = "gta_";
                    break;
                case 3:
                    moduleStartAbbr = "gtd_";
                    break;
                case 4:
                    moduleStartAbbr = "gtf_";
                    break;
                case 5:
                    moduleStartAbbr = "gti_";
                    break;
                case 6:
                    moduleStartAbbr = "gtl_";
                    break;
                case 7:
                    moduleStartAbbr = "gtm_";
                    break;
                case 8:
                    moduleStartAbbr = "gtmba_";
                    break;
                case 9:
                    moduleStartAbbr = "gtng_";
                    break;
                case 10:
                    moduleStartAbbr = "gtp_";
                    break;
                case 11:
                    moduleStartAbbr = "gtqa_";
                    break;
                case 12:
                    moduleStartAbbr = "gtuf_";
                    break;
                case 13:
                    moduleStartAbbr = "gtu_";
                    break;
                default:
                    moduleStartAbbr = "";
                    break;
            }
            FilterEvent();
        }
        /// <summary>
        /// One grid row: the Layer label, the Target file Save_Click writes to (a cfg file name,
        /// "&lt;deleted&gt;" or the source), the shortened Source, the option Name and Value, the
        /// OtherSource flag for _notlast sources, and the alternatives for that layer.
        /// </summary>
        private class ChangedCfgOs
        {
            public string Layer { get; set; }
            public string Target { get; set; }
            public string Source { get; set; }
            public string Name { get; set; }
            public string Value { get; set; }
            public bool OtherSource { get; set; }
            public List<RENNELIO.UI.GTStartPage.GTConfigOption.AltVal> AltValList { get; set; } = new List<RENNELIO.UI.GTStartPage.GTConfigOption.AltVal>();
        }

    }
}
