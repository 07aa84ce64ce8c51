/*
 * Edits one configuration option per layer in a WPF user control, keeping the option's history as
 * (value, source, layer) tuples. The history read for the selected start-page row is split into
 * per-layer lists, and each layer's combo box shows its list's last entry, colored by the option's
 * regular expression. Focus and text-change handlers record edits through ChangeCheck, and the
 * unset buttons append a deleted marker. Two counters and a delete flag keep fills from being
 * recorded as edits. Check validates all layers, may rewrite resource-folder paths, and then
 * ConfSaver stores the merged history and applies one value. Close compares the history with the
 * working lists to detect unsaved edits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.RegularExpressions;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using RENNELIO.Messages;
using RENNELIO.i18n;
using RENNELIO.UI;
using GalaSoft.MvvmLight.Messaging;

namespace cyrevo.UI
{
    /// <summary>
    /// Interaktionslogik für GTConfEditor.xaml
    /// </summary>
    public partial class GTConfEditor : UserControl
    {
        /// <summary>
        /// Field initializers run before the constructor body, so GTStartPage.dataRow must already
        /// point at the option being edited when this control is created. This list is the
        /// reference copy: reloads rebuild the working lists from it, and Close compares against
        /// it.
        /// </summary>
        private List<Tuple<string, string, string>> ConfEditorHistoryValueList = GTConfigHandler
            .CfgHistReader(RENNELIO.UI.GTStartPage.dataRow.Name);

        /// <summary>
        /// Holds every history tuple whose layer is not envvars, app, unit, project or user, so
        /// those entries still reach the merged list that ConfSaver stores.
        /// </summary>
        private List<Tuple<string, string, string>> defaultLangList = new List<Tuple<string, string, string>>();
        /// <summary>
        /// Environment-variable history; only its last entry is shown, in its own row.
        /// </summary>
        private List<Tuple<string, string, string>> envVarList = new List<Tuple<string, string, string>>();

        /// <summary>
        /// Working lists that edits change, one per layer; GetList maps a layer name to one of
        /// these four.
        /// </summary>
        private List<Tuple<string, string, string>> appList = new List<Tuple<string, string, string>>();
        private List<Tuple<string, string, string>> unitList = new List<Tuple<string, string, string>>();
        private List<Tuple<string, string, string>> projectList = new List<Tuple<string, string, string>>();
        private List<Tuple<string, string, string>> userList = new List<Tuple<string, string, string>>();

        /// <summary>
        /// Source of the marker tuple that UnSetClickEvent appends; ConfSaver skips a layer whose
        /// last tuple carries it.
        /// </summary>
        public const string deleted = @"<deleted>";
        /// <summary>
        /// Source given to values typed in this editor; SourceBuilder shows it as a translated
        /// label, and TupleDeleter removes such tuples before a new edit is recorded.
        /// </summary>
        public const string SourceConfEd = @"ConfEditor";
        /// <summary>
        /// Appended to a file source when the typed value matches a file entry older than the
        /// layer's last one, e.g. x.cfg becomes x.cfg_notlast.
        /// </summary>
        public const string notLastSource = @"_notlast";
        /// <summary>
        /// Set by UnSetClickEvent so that the next ChangeCheck call clears the flag instead of
        /// recording the emptied text; the GotFocus handlers also reset it.
        /// </summary>
        private bool deleteFlag;
        /// <summary>
        /// Counts the layers that LayerCheck filled from history; ChangeCheck ignores calls until
        /// firstFillCompare has caught up with this count.
        /// </summary>
        private int firstFillCounter;
        /// <summary>
        /// Number of ChangeCheck calls ignored so far. E.g. with history for app and user the
        /// counter is 2, so the first two calls only raise this value to 2 and the third is
        /// recorded.
        /// </summary>
        private int firstFillCompare;
        /// <summary>
        /// Name of the layer combo box focused last. It is static, so all instances share it; the
        /// environment-variable grid inserts into this box.
        /// </summary>
        private static string lastClicked = string.Empty;
        /// <summary>
        /// Lowercased resource folder path, compared against lowercased field text in Check and
        /// ResourceFolderTransformer.
        /// </summary>
        private string resourceFolder;

        /// <summary>
        /// Control names are built as conf + layer + suffix, e.g. Conf_app_Field, so the layer
        /// strings must match the XAML names; they also match the lowercased layer values in the
        /// history.
        /// </summary>
        private const string conf = "Conf_";
        private const string field = "_Field";
        private const string app = "app";
        private const string unit = "unit";
        private const string project = "project";
        private const string user = "user";

        public GTConfEditor()
        {
            InitializeComponent();
            DataContext = GTStartPage.dataRow;
            EnvVarGrid.DataContext = GTEnvVarView.EnvVars;
            GTEnvVarView.EnvVarGetter();
            resourceFolder = GTPathBuilder.PathChecker(@"gt_resource_folder").ToLower();
            // The lists must be split before AltParseHistVal reads their last entries.
            DivideHistory();
            AltParseHistVal();
        }

        /// <summary>
        /// Adds a magnifier icon to openPath, if the content is a valid path
        /// </summary>
        /// <param name="layer"></param>
        private void FolderIconer(string layer)
        {
            // Case-insensitive check of the option's value range; when neither word is found the
            // button keeps its current visibility.
            if (GTStartPage.dataRow.ValueRange.ToLower().Contains(@"path") ||
                GTStartPage.dataRow.ValueRange.ToLower().Contains(@"pfad"))
            {
                ((Button)(FindName(conf + @layer + @"_OpenPath"))).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Sorts tuples in place by layer rank: default, language, envvars, app, unit, project,
        /// user. Close uses this before comparing two lists.
        /// </summary>
        private void SortConfEditorHistoryValueList(List<Tuple<string, string, string>> sortList)
        {
            var resolveList = new Dictionary<string, int>()
            {
                {"DEFAULT", 0},
                {"LANGUAGE", 1},
                {"ENVVARS", 2},
                {"APP", 3},
                {"UNIT", 4},
                {"PROJECT", 5},
                {"USER", 6}
            };
            sortList.Sort(delegate(Tuple<string, string, string> emp1, Tuple<string, string, string> emp2)
            {
                try
                {
                    // An unknown layer makes the dictionary lookup throw KeyNotFoundException; the
                    // catch shows a message, and the pair is then treated as equal.
                    var sort = resolveList[emp1.Item3.ToUpper()];
                    sort = sort.CompareTo(resolveList[emp2.Item3.ToUpper()]);
                    return sort;
                }
                catch (Exception)
                {
                    MessageBox.Show(emp1.Item3.ToUpper() + @" or " + emp2.Item3.ToUpper () 
                        + @" is not an accepted layer" + "\r\n");
                }
                return 0;
            });
        }

        /// <summary>
        /// Shows the current values. The environment-variable row appears only when envvars history
        /// exists, and the first four path levels get their last history entry plus their
        /// alternative values as drop-down items.
        /// </summary>
        private void AltParseHistVal()
        {
            if (envVarList.Count > 0)
            {
                Conf_envVar_TextBlock.Visibility = Visibility.Visible;
                Conf_envVar_Field.Visibility = Visibility.Visible;
                Conf_envVar_Source.Visibility = Visibility.Visible;
                Conf_envVar_Field.Text = envVarList.Last().Item1.Trim();
                Conf_envVar_Source.Text = envVarList.Last().Item2.Trim();
            }
            // The pathLvl entries must be layer names matching the control names, because
            // LayerCheck and FindName build names from them.
            for (int i = 0; i < 4; i++)
            {
                string l = GTCfgFiler.pathLvl[i];
                LayerCheck(l);
                ((ComboBox)FindName(conf + l + field)).ItemsSource =
                    GTStartPage.dataRow.AltColByLayer(l);
            }
        }

        /// <summary>
        /// Opens the layer's value in Explorer; if a %NAME% placeholder is still in the text after
        /// AmperCenter, nothing happens.
        /// </summary>
        private void OpenPath(string layer)
        {
            ComboBox cb = (ComboBox)FindName(conf + layer + field);
            string find = GTPathBuilder.AmperCenter(cb.Text.ToLower());
            Regex regex = new Regex(@"%(.+?)%");
            if (regex.Matches(find).Count == 0)
            {
                try
                {
                    // A value with an extension is treated as a file and its folder is opened
                    // instead, e.g. c:\tools\run.exe opens c:\tools.
                    if (!string.IsNullOrEmpty(Path.GetExtension(find)))
                    {
                        find = System.IO.Path.GetDirectoryName(find);
                    }
                    System.Diagnostics.Process.Start(@"explorer.exe", find);
                }
                catch
                {
                    // Any exception while deriving the folder or starting the process is reported
                    // to the user through the messenger.
                    Messenger.Default.Send(new GTAskUserMessage(
                        cb.Text + "\r\n" + GTLangUtil.GetTranslation("PathView_Invalid"),
                        GTLangUtil.GetTranslation("PathView_EnvVar"),
                        MessageDialogStyle.Affirmative));
                }
            }
        }

        /// <summary>
        /// Rebuilds every per-layer list from the reference history. Clearing first keeps repeated
        /// reloads from duplicating entries, and it also discards unsaved edits.
        /// </summary>
        private void DivideHistory()
        {
            defaultLangList.Clear();
            envVarList.Clear();
            appList.Clear();
            unitList.Clear();
            projectList.Clear();
            userList.Clear();
            foreach (Tuple<string, string, string> t in ConfEditorHistoryValueList)
            {
                // Layer names are compared lowercased; anything unmatched, such as default or
                // language, goes to defaultLangList.
                switch (t.Item3.ToLower())
                {
                    case @"envvars":
                        envVarList.Add(t);
                        break;
                    case app:
                        appList.Add(t);
                        break;
                    case unit:
                        unitList.Add(t);
                        break;
                    case project:
                        projectList.Add(t);
                        break;
                    case user:
                        userList.Add(t);
                        break;
                    default:
                        defaultLangList.Add(t);
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds one layer's list from the reference history and drops its unsaved edits.
        /// Matching here is exact and case-sensitive; for a name outside the four layers GetList
        /// returns a new list on each call, so nothing is kept.
        /// </summary>
        private void DivideHistory(string layer)
        {
            GetList(layer).Clear();
            foreach (Tuple<string, string, string> t in ConfEditorHistoryValueList
                .Where(x => x.Item3 == layer))
                GetList(layer).Add(t);
        }

        //if the tuplelist does not contain another tuple with first or second item,
        //or the list is empty it switches to default -- same with delete
        private void LayerCheck(string layer)
        {
            // An empty value and source make FillTemplate show the no-source watermark and clear
            // the colors.
            string firstField = string.Empty;
            string secondField = string.Empty;
            switch (layer)
            {
                case app:
                    // A layer's last tuple is its current value. Each filled layer raises
                    // firstFillCounter so that the ChangeCheck call following the fill is not
                    // recorded.
                    if (GetList(layer).Count > 0)
                    {
                        firstField = appList.Last().Item1;
                        secondField = appList.Last().Item2;
                        firstFillCounter++;
                    }
                    break;
                case unit:
                    if (GetList(layer).Count > 0)
                    {
                        firstField = unitList.Last().Item1;
                        secondField = unitList.Last().Item2;
                        firstFillCounter++;
                    }
                    break;
                case project:
                    if (GetList(layer).Count > 0)
                    {
                        firstField = projectList.Last().Item1;
                        secondField = projectList.Last().Item2;
                        firstFillCounter++;
                    }
                    break;
                case user:
                    if (GetList(layer).Count > 0)
                    {
                        firstField = userList.Last().Item1;
                        secondField = userList.Last().Item2;
                        firstFillCounter++;
                    }
                    break;
                default:
                    break;
            }
            FillTemplate(firstField, secondField, layer);
        }

        /// <summary>
        /// Clears a layer: editor-made tuples are dropped and an (empty, deleted, layer) marker is
        /// appended. Nothing happens when the list is empty or its last tuple already equals the
        /// marker; Tuple.Equals compares item by item.
        /// </summary>
        private void UnSetClickEvent(string layer)
        {
            Tuple<string, string, string> reset = Tuple.Create(String.Empty, deleted, layer);
            if (GetList(layer).Count > 0)
            {
                if (!GetList(layer).Last().Equals(reset))
                {
                    TupleDeleter(layer);
                    // Makes the next ChangeCheck call skip the empty text set by FillTemplate
                    // instead of recording it as an edit.
                    deleteFlag = true;
                    GetList(layer).Add(reset);
                    FillTemplate(string.Empty, deleted, layer);
                }
            }
        }
        /// <summary>
        /// Returns the live list for app, unit, project or user; any other name gets a fresh empty
        /// list, so additions to it are lost.
        /// </summary>
        private List<Tuple<string, string, string>> GetList(string layer)
        {
            switch (layer)
            {
                case app:
                    return appList;
                case unit:
                    return unitList;
                case project:
                    return projectList;
                case user:
                    return userList;
                default:
                    return new List<Tuple<string, string, string>>();
            }
        }

        /// <summary>
        /// Shows a value (_cb) and its source (_tbl) in the layer's controls. A non-blank value
        /// turns green when the option's regular expression accepts its lowercased text and red
        /// otherwise, and it may show the open-path button. A blank value is trimmed, turns yellow
        /// when a real source exists, and hides the button.
        /// </summary>
        private void FillTemplate(string _cb, string _tbl, string layer)
        {
            ComboBox cb = (ComboBox)FindName(conf + layer + field);
            TextBlock source = (TextBlock)FindName(conf + layer + @"_Source");
            Button openpath = (Button)FindName(conf + layer + @"_OpenPath");
            source.Text = SourceBuilder(_tbl);
            cb.Text = _cb;
            // No source, or a deleted marker, means the value is unset, so a different watermark
            // resource is shown.
            if (_tbl == deleted || _tbl == string.Empty)
            {
                cb.SetValue(TextBoxHelper.WatermarkProperty,
                    Application.Current.TryFindResource(@"ConfEditor_NoSourceBoxText"));
            }
            else
            {
                cb.SetValue(TextBoxHelper.WatermarkProperty,
                    Application.Current.TryFindResource(@"ConfEditor_EmptyBoxText"));
            }
            if (!string.IsNullOrWhiteSpace(cb.Text))
            {
                cb.ClearValue(BackgroundProperty);
                cb.ClearValue(ForegroundProperty);
                if (GTStartPage.dataRow.CheckRegExp(cb.Text.ToLower()))
                {
                    cb.Background = new SolidColorBrush(Color.FromRgb(128, 255, 50));
                    cb.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }
                else
                {
                    cb.Background = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                    cb.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
                }
                FolderIconer(layer);
                // Returning here skips the hiding of the open-path button below.
                return;
            }
            cb.Text = cb.Text.Trim();
            cb.ClearValue(BackgroundProperty);
            cb.ClearValue(ForegroundProperty);
            // Yellow marks a layer whose source exists but whose value is empty.
            if (_tbl != deleted && _tbl != string.Empty)
            {
                cb.Background = new SolidColorBrush(Color.FromRgb(255, 255, 153));
                cb.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
            openpath.Visibility = Visibility.Hidden;
        }

        private void TrimTemplate(string layer)
        {
            ComboBox cb = (ComboBox)FindName(conf + layer + field);
            // Runs on LostFocus, so surrounding whitespace typed into the field does not stay in
            // the value.
            cb.Text = cb.Text.Trim();
        }
        private void MarkLayer(string layer)
        { 
            // Remembers this layer's box as the insertion target for
            // EnvVarGrid_SelectedCellsChanged.
            lastClicked = ((ComboBox)FindName(conf + layer + field)).Name;
        }

        /// <summary>
        /// Turns a stored source into its label. Empty or deleted gives a translated empty-source
        /// text, and a .cfg or _notlast source gives its file name without the suffix
        /// (C:\cfg\site.cfg_notlast becomes site.cfg). The editor marker gives a translated label,
        /// and anything else is shown unchanged.
        /// </summary>
        private string SourceBuilder(string source)
        {
            string completeSource;
            if (string.IsNullOrEmpty(source) || source == deleted)
            {
                completeSource = GTLangUtil.GetTranslation(@"ConfEditor_EmptySource");
            }
            else if (source.EndsWith(notLastSource) || source.EndsWith(@".cfg"))
            {
                completeSource = Path.GetFileName(source).Replace(notLastSource, @"").Trim();
            }
            else if (source == SourceConfEd)
            {
                completeSource = GTLangUtil.GetTranslation(@"ConfEditor_ThisSource");
            }
            else
            {
                completeSource = source;
            }
            return completeSource;
        }

        //deletes all "we did this" values, keeps all "file stated config value" values
        private void TupleDeleter(string layer)
        {
            // Matches are collected first and removed afterwards, because removing from a List
            // while a foreach walks it throws InvalidOperationException. Remove takes one equal
            // tuple per call, so duplicates collected twice are both removed.
            List<Tuple<string, string, string>> clList = new List<Tuple<string, string, string>>();
            foreach (Tuple<string, string, string> t in GetList(layer))
            {
                // Editor values, deleted markers and _notlast copies go; tuples with plain file
                // sources stay.
                if (t.Item2 == SourceConfEd || t.Item2 == deleted || t.Item2.EndsWith(notLastSource))
                {
                    clList.Add(t);
                }
            }
            foreach (Tuple<string, string, string> t in clList)
            {
                if (GetList(layer).Contains(t))
                {
                    GetList(layer).Remove(t);
                }
            }
            clList.Clear();
        }

        private void ChangeCheck(string layer)
        {
            // Records the layer's current text as its newest tuple, unless the call is still part
            // of a fill or directly follows an unset.
            ComboBox cb = (ComboBox)FindName(conf + layer + field);
            string source = SourceConfEd;
            if (firstFillCompare >= firstFillCounter) // if it is possibly a change -- not initial fill or layer change reload
            {
                if (!deleteFlag)
                {
                    if (GetList(layer).Count > 0)
                    {
                        TupleDeleter(layer);
                        // Only file entries remain at this point, so an exact match takes that
                        // file's source. E.g. with (a, x.cfg) and (b, y.cfg), typing a gives
                        // x.cfg_notlast because the last source is y.cfg. Typing b gives y.cfg
                        // and, being equal to the last tuple, is not added again. Typing c keeps
                        // the ConfEditor source.
                        if (GetList(layer).Any(x => x.Item1.Equals(cb.Text)))
                        {
                            source = GetList(layer).Last(x => x.Item1.Equals(cb.Text)).Item2;
                            if (source != GetList(layer).Last().Item2)
                            {
                                source += notLastSource;
                            }
                        }
                    }
                    Tuple<string, string, string> checkAddMember = Tuple.Create(cb.Text, source, layer);
                    // Adding only when the tuple differs from the last one keeps repeated calls
                    // with the same text from stacking duplicates.
                    if (GetList(layer).Count <= 0 || !checkAddMember.Equals(GetList(layer).Last()))
                    {
                        GetList(layer).Add(checkAddMember);
                    }
                    // Refreshes the source label and colors for the value just recorded.
                    FillTemplate(cb.Text, source, layer);
                }
                else
                {
                    // The one call after an unset is skipped here and the flag is cleared, so the
                    // emptied text is not recorded.
                    deleteFlag = false;
                }
            }
            else
            {
                // Still inside a fill: the call is counted and nothing is recorded.
                firstFillCompare++;
            }

        }

        //if path is in resource folder, offer transform else don't ask just save
        private void ResourceFolderTransformer(bool trans)
        {
            // If the user agrees, every layer's text is lowercased, the resource folder is
            // replaced by %gt_resource_folder%, and %\ is then collapsed to %. E.g. with folder
            // c:\res, C:\Res\tools becomes %gt_resource_folder%tools. Saving follows whether the
            // user agrees or not.
            if (trans)
            {
                Messenger.Default.Send(new GTAskUserMessage(
                    GTLangUtil.GetTranslation("ConfEditor_Transform_Head"),
                    GTLangUtil.GetTranslation("ConfEditor_Transform"),
                    MessageDialogStyle.AffirmativeAndNegative,
                    ret =>
                    {
                        if (ret == MessageDialogResult.Affirmative)
                        {
                            foreach (string l in GTCfgFiler.pathLvl)
                            {
                                ComboBox cb = (ComboBox)FindName(conf + l + field);
                                cb.Text = cb.Text.ToLower().Replace(resourceFolder.Trim('\\'), @"%gt_resource_folder%")
                                    .Replace("%\\","%");
                            }
                        }
                        ConfSaver();
                    }));
            }
            else
            {
                ConfSaver();
            }
        }

        private void LayerReload(string layer)
        {
            // Reloads one layer from the reference history and discards its edits. Both counters
            // are reset before LayerCheck, so if the layer has history the counter becomes 1 and
            // the next ChangeCheck call is not recorded.
            DivideHistory(layer);
            firstFillCompare = 0;
            firstFillCounter = 0;
            LayerCheck(layer);
            ((ComboBox)FindName(conf + layer + field)).ItemsSource =
                GTStartPage.dataRow.AltColByLayer(layer);
        }

        private void CommentAdder(string layer)
        {
            // Adds the current text as an alternative value of the layer unless an existing one
            // matches case-insensitively; then the drop-down is opened.
            bool itemIsNotInItemsSource = true;
            ComboBox cb = (ComboBox)FindName(conf + layer + field);
            List<GTStartPage.GTConfigOption.AltVal> getAltColl = GTStartPage.dataRow.AltColByLayer(layer);
            foreach (GTStartPage.GTConfigOption.AltVal av in getAltColl)
            {
                if (cb.Text.ToLower() == av.CfgValue.ToLower())
                {
                    itemIsNotInItemsSource = false;
                }
            }
            if (itemIsNotInItemsSource)
            {
                getAltColl.Add(new GTStartPage.GTConfigOption.AltVal { 
                    CfgValue = cb.Text, CfgName = ConfName.Text, CfgLayer = layer });
            }
            DataContext = GTStartPage.dataRow;
            cb.IsDropDownOpen = true;
        }

        private void EventItemRemove(string _layer)
        {
            // Removes the alternative value whose drop-down item is highlighted; the text is saved
            // first so it can be restored.
            ComboBox cb = (ComboBox)FindName(conf + _layer + field);
            string retText = cb.Text;
            foreach (GTStartPage.GTConfigOption.AltVal av in cb.Items)
            {
                // ContainerFromItem returns null for items whose container has not been generated,
                // and those items are skipped.
                ComboBoxItem cbi = cb.ItemContainerGenerator.ContainerFromItem(av) as ComboBoxItem;
                if (cbi != null && cbi.IsHighlighted)
                {
                    int nuke = 0;
                    List<GTStartPage.GTConfigOption.AltVal> getAltColl = GTStartPage.dataRow.AltColByLayer(_layer);
                    foreach (GTStartPage.GTConfigOption.AltVal av2 in getAltColl)
                    {
                        if (av2.CfgValue.Equals(av.CfgValue))
                        {
                            nuke = GTStartPage.dataRow.AltColByLayer(_layer).IndexOf(av2);
                        }
                    }
                    GTStartPage.dataRow.AltColByLayer(_layer).RemoveAt(nuke);
                    // Once the list is empty, the text saved at the start is put back.
                    if (GTStartPage.dataRow.AltColByLayer(_layer).Count <= 0)
                    {
                        cb.Text = retText;
                    }
                    cb.ItemsSource = GTStartPage.dataRow.AltColByLayer(_layer);
                    // Stops right after the items source is replaced, so the loop does not go on
                    // enumerating the old items.
                    break;
                }
            }
        }

        private void Check(object sender, RoutedEventArgs e)
        {
            // Save flow: if any non-blank layer fails the regular expression, the user must
            // confirm. Values inside the resource folder then offer a rewrite, and ConfSaver runs.
            // Declining the first question saves nothing and leaves the editor open.
            bool confirmation = false; // well is rgx all okay?
            bool trans = false; // okay but question about resource folder!
            foreach (var l in GTCfgFiler.pathLvl)
            {
                ComboBox cb = (ComboBox)FindName(conf + l + field);
                if (!string.IsNullOrWhiteSpace(cb.Text))
                {
                    // The gt_resource_folder option itself never triggers the rewrite offer.
                    if (ConfName.Text != "gt_resource_folder" 
                        && cb.Text.ToLower().Contains(resourceFolder.Trim('\\')))
                        trans = true;
                    if (!GTStartPage.dataRow.CheckRegExp(cb.Text.ToLower()))
                        confirmation = true;
                }
            }

            if (confirmation)
            {
                Messenger.Default.Send(new GTAskUserMessage(
                    GTLangUtil.GetTranslation("ConfEditor_Check_Head"),
                    GTLangUtil.GetTranslation("ConfEditor_Check"),
                    MessageDialogStyle.AffirmativeAndNegative,
                    ret =>
                    {
                        if (ret == MessageDialogResult.Affirmative)
                        {
                            ResourceFolderTransformer(trans);
                        }
                    }));
            }
            else
            {
                ResourceFolderTransformer(trans);
            }
        }
        private void ConfSaver()
        {
            // Stores the merged history, then writes one value to the config: the last tuple in
            // merge order whose layer does not end in a deleted marker.
            var mergeList = defaultLangList.Concat(envVarList).Concat(appList).Concat(unitList)
                .Concat(projectList).Concat(userList).ToList();
            GTConfigHandler.CfgHistAdder(ConfName.Text, mergeList);
            // Walks backwards from the newest tuple. E.g. with [(x, a.cfg, app), (empty, deleted,
            // user)], the user marker is found and the inner loop steps k back over all user
            // tuples to the app tuple. k++ offsets the outer decrement, and the app value x is
            // written. If every layer ends deleted, nothing is written.
            for (int k = mergeList.Count - 1; k >= 0; k--)
            {
                //if last item was a delete, all of that layer will be skipped
                if (mergeList[k].Item2 == deleted)
                {
                    for (var l = mergeList[k].Item3; k >= 0 && mergeList[k].Item3 == l; k--) ;
                    k++;
                }
                else
                {
                    GTConfigHandler.FillConfig(ConfName.Text, mergeList[k].Item1, mergeList[k].Item3);
                    break;
                }
            }
            // Closes the editor flyout once saving is done.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false));
        }

        private void ConfEditor_Reload_Click(object sender, RoutedEventArgs e)
        {
            // Discards all unsaved layer edits by re-splitting the reference history and refilling
            // the fields.
            DivideHistory();
            AltParseHistVal();
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Compares the working lists with the reference history and asks before closing only
            // when they differ.
            bool change = false;
            var tempChangeDetect = defaultLangList.Concat(envVarList).Concat(appList).Concat(unitList)
                .Concat(projectList).Concat(userList).ToList();
            // Both lists are put in layer order before SequenceEqual compares them tuple by tuple.
            // The history is sorted in place, so later reloads split it in that order.
            SortConfEditorHistoryValueList(ConfEditorHistoryValueList);
            SortConfEditorHistoryValueList(tempChangeDetect);
            if (ConfEditorHistoryValueList.SequenceEqual(tempChangeDetect))
            {
                change = false;
            }
            else
            {
                change = true;
            }

            if (change)
            {
                Messenger.Default.Send(new GTAskUserMessage(
                    GTLangUtil.GetTranslation("ConfEditor_Close_Head"),
                    GTLangUtil.GetTranslation("ConfEditor_Close"),
                    MessageDialogStyle.AffirmativeAndNegative,
                    ret =>
                    {
                        // Declining keeps the editor open with its edits.
                        if (ret == MessageDialogResult.Affirmative)
                        {
                            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false));
                        }
                    }));
            }
            else
            {
                Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false));
            }
        }

        private void Conf_app_Field_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing a field cancels a pending unset skip and records the text through
            // ChangeCheck. It also marks this box as the target for environment-variable
            // insertion.
            deleteFlag = false;
            ChangeCheck(app);
            MarkLayer(app);
        }

        private void Conf_app_Field_TextChanged(object sender, RoutedEventArgs e)
        {
            // Every text change of the app field goes through ChangeCheck, which ignores fill-time
            // calls and the call right after an unset.
            ChangeCheck(app);
        }

        private void Conf_app_UnSet_Click(object sender, RoutedEventArgs e)
        {
            // Unset appends a deleted marker unless the layer is empty or already unset.
            UnSetClickEvent(app);
        }

        private void Conf_app_Reload_Click(object sender, RoutedEventArgs e)
        {
            // Reloads only the app layer and discards its edits.
            LayerReload(app);
        }

        private void Conf_app_RemoveComment_Click(object sender, RoutedEventArgs e)
        {
            // Removes the highlighted alternative value from the app layer's drop-down.
            EventItemRemove(app);
        }

        private void Conf_app_AddComment_Click(object sender, RoutedEventArgs e)
        {
            // Adds the current app text as an alternative value.
            CommentAdder(app);
        }

        private void Conf_app_Field_LostFocus(object sender, RoutedEventArgs e)
        {
            // Trims the app text when the field loses focus.
            TrimTemplate(app);
        }

        private void Conf_app_OpenPath_Click(object sender, RoutedEventArgs e)
        {
            // Opens the app value's folder in Explorer.
            OpenPath(app);
        }

        private void Conf_unit_Field_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same handler set as the app layer, bound to the unit field.
            deleteFlag = false;
            ChangeCheck(unit);
            MarkLayer(unit);
        }

        private void Conf_unit_Field_TextChanged(object sender, RoutedEventArgs e)
        {
            ChangeCheck(unit);
        }

        private void Conf_unit_UnSet_Click(object sender, RoutedEventArgs e)
        {
            UnSetClickEvent(unit);
        }

        private void Conf_unit_Reload_Click(object sender, RoutedEventArgs e)
        {
            LayerReload(unit);
        }

        private void Conf_unit_RemoveComment_Click(object sender, RoutedEventArgs e)
        {
            EventItemRemove(unit);
        }

        private void Conf_unit_AddComment_Click(object sender, RoutedEventArgs e)
        {
            CommentAdder(unit);
        }

        private void Conf_unit_Field_LostFocus(object sender, RoutedEventArgs e)
        {
            TrimTemplate(unit);
        }

        private void Conf_unit_OpenPath_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(unit);
        }

        private void Conf_project_Field_GotFocus(object sender, RoutedEventArgs e)
        {
            // Same handler set as the app layer, bound to the project field.
            deleteFlag = false;
            ChangeCheck(project);
            MarkLayer(project);
        }

        private void Conf_project_Field_TextChanged(object sender, RoutedEventArgs e)
        {
            ChangeCheck(project);
        }

        private void Conf_project_UnSet_Click(object sender, RoutedEventArgs e)
        {
            UnSetClickEvent(project);
        }

        private void Conf_project_Reload_Click(object sender, RoutedEventArgs e)
        {
            LayerReload(project);
        }

        private void Conf_project_RemoveComment_Click(object sender, RoutedEventArgs e)
        {
            EventItemRemove(project);
        }

        private void Conf_project_AddComment_Click(object sender, RoutedEventArgs e)
        {
            CommentAdder(project);
        }

        private void Conf_project_Field_LostFocus(object sender, RoutedEventArgs e)
        {
            TrimTemplate(project);
        }

        private void Conf_project_OpenPath_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(project);
        }

        private void Conf_user_Field_TextChanged(object sender, RoutedEventArgs e)
        {
            // Same handler set as the app layer, bound to the user field.
            ChangeCheck(user);
        }

        private void Conf_user_Field_GotFocus(object sender, RoutedEventArgs e)
        {
            deleteFlag = false;
            ChangeCheck(user);
            MarkLayer(user);
        }

        private void Conf_user_UnSet_Click(object sender, RoutedEventArgs e)
        {
            UnSetClickEvent(user);
        }

        private void Conf_user_Reload_Click(object sender, RoutedEventArgs e)
        {
            LayerReload(user);
        }

        private void Conf_user_RemoveComment_Click(object sender, RoutedEventArgs e)
        {
            EventItemRemove(user);
        }

        private void Conf_user_AddComment_Click(object sender, RoutedEventArgs e)
        {
            CommentAdder(user);
        }

        private void Conf_user_Field_LostFocus(object sender, RoutedEventArgs e)
        {
            TrimTemplate(user);
        }

        private void Conf_user_OpenPath_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(user);
        }

        /// <summary>
        /// Click-Event-Logik für Datagrid
        /// </summary>
        private void EnvVarGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // A call with nothing selected, such as one caused by clearing the selection below,
            // ends here.
            if (EnvVarGrid.SelectedItem == null)
                return;

            var curCfgVar = (GTEnvVarView.KeyValue)EnvVarGrid.SelectedItem;
            // Without a marked layer box the variable is not inserted, but the selection is still
            // cleared.
            if (!string.IsNullOrWhiteSpace(lastClicked))
            {
                var cb = (ComboBox)FindName(lastClicked);
                // PART_EditableTextBox is the inner TextBox of an editable ComboBox; its caret
                // marks the insert position.
                var box = (TextBox)(((Control)cb.Template.FindName("PART_EditableTextBox", cb)));
                var charPos = box.CaretIndex;
                box.SelectionLength = 0;
                if (!string.IsNullOrWhiteSpace(cb.Text))
                {
                    // A caret at the start prefixes the variable, a caret at or after the last
                    // character appends it, and any other position inserts it between backslashes.
                    // Doubled backslashes are then collapsed, e.g. c:\tools with caret 3 and TEMP
                    // gives c:\%TEMP%\tools.
                    if (charPos == 0)
                    {
                        cb.Text = (@"%" + curCfgVar.Name.ToUpper() + @"%" + @"\" + cb.Text).Trim().Replace(@"\\", @"\");
                    }
                    else if (charPos >= cb.Text.Length - 1)
                    {
                        cb.Text = (cb.Text + @"\" + @"%" + curCfgVar.Name.ToUpper() + @"%").Trim().Replace(@"\\", @"\");
                    }
                    else
                    {
                        cb.Text = (cb.Text.Substring(0, charPos)
                            + @"\" + @"%" + curCfgVar.Name.ToUpper() + @"%" + @"\"
                            + cb.Text.Substring(charPos)).Trim().Replace(@"\\", @"\");
                    }
                }
                else
                {
                    // An empty field just receives the variable, e.g. %TEMP%.
                    cb.Text = @"%" + curCfgVar.Name.ToUpper() + @"%";
                }
                box.CaretIndex = (cb.Text.Length - 1 > 0 ? cb.Text.Length - 1 : 0); // prevent index < 0; < 1 works too but then if you deliberately place at pos 0, you end up at same spot
                box.SelectionLength = 0;
            }
            // Clearing the selection lets the same row be picked again.
            EnvVarGrid.SelectedItem = null;
        }
    }
}
