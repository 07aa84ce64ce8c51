/*
 * Edits a Creo config file as text, with syntax highlighting and a completion popup built from a
 * SQLite database of known options for a given Creo version. The constructor loads the file and
 * then reads the option table through GetConfigOptions, which fills _completionData and collects
 * every allowed value. Those names and values become two extra highlighting regexes. Typed
 * characters open a CompletionWindow that lists option names, or the values of the option named on
 * the current line after a space or tab. Any edit enables the save buttons, and saving locally,
 * saving to the main sync server or reloading disables them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI.Helper;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using ICSharpCode.AvalonEdit.Rendering;
using MahApps.Metro.Controls.Dialogs;
using Shared.AppStatus;
using Shared.DB.DTO;
using Shared.Extensions;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI
{
    /// <summary>
    /// Interaction logic for GTConfigEdit.xaml
    /// </summary>
    public partial class GTConfigEdit : Page
    {


        /// <summary>
        /// Filled by GetConfigOptions with one option-level entry per database row; it stays null
        /// if that method fails before the list is created.
        /// </summary>
        private List<GTConfigProCompletionData> _completionData;

        private readonly string _configFile;

        /// <summary>
        /// Kept between keystrokes and reset to null when the window closes, so the next keystroke
        /// builds a new window.
        /// </summary>
        private CompletionWindow _completionWindow;

        public GTConfigEdit(string config, string version)
        {
            InitializeComponent();
            _configFile = config;
            LoadFile();
            TextEditor.Document.Changed += OnChanged;
            // The server save button is shown only while the application is in sync mode.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncMode)) SaveServerBtn.Visibility = Visibility.Hidden;

            var thisExe = typeof(global::GARDENOR.App).Assembly;
            // ReSharper disable once AssignNullToNotNullAttribute
            using var s = thisExe.GetManifestResourceStream("GARDENOR.Resources.creo.xshd");
            // Without the embedded highlighting definition the constructor stops here, so neither
            // the extra rules nor the completion handler are installed.
            if (s is null) return;
            using var reader = new XmlTextReader(s);
            TextEditor.SyntaxHighlighting =
                HighlightingLoader.Load(reader, HighlightingManager.Instance);
            var highlighting = TextEditor.SyntaxHighlighting.MainRuleSet.Rules;
            // Despite its name, this rule colors config option names in blue.
            var numbers = new HighlightingRule()
            {
                Color = new HighlightingColor()
                {
                    Foreground = new GTCustomizedBrush(Color.FromRgb(0, 0x00, 0xFF)),
                }
            };
            var values = new HighlightingRule()
            {
                Color = new HighlightingColor()
                {
                    Foreground = new GTCustomizedBrush(Color.FromRgb(0x11, 0x9A, 0x9A)),
                    FontStyle = FontStyles.Italic
                }
            };
            var configOptionValues = new List<string>();
            // Fills configOptionValues as a side effect while returning the option names; if the
            // lookup fails, both stay empty.
            var configOptions = GetConfigOptions(version, configOptionValues);
            // Option names are lower-cased but not escaped, and the regex has no IgnoreCase
            // option, so only lower-case text in the editor is highlighted; with option
            // "pen_table" the pattern is \b^(pen_table)\w*\b.
            var opts = @"\b^(" + string.Join("|", configOptions.Select(x => x.ToLower())) + @")\w*\b";
            numbers.Regex = new Regex(opts);
            // Only non-numeric values without spaces are used, escaped and lower-cased, and each
            // must follow at least one space or tab, so "1", "2.5" and "no limit" are never
            // highlighted as values.
            var val = @"[ \t]+(" + string.Join("|",
                configOptionValues
                    .Where(x => !int.TryParse(x.Trim(), out _) && !double.TryParse(x.Trim(), out _) &&
                                !x.Contains(' ')).Select(x => Regex.Escape(x.ToLower().Trim()))) + @")\w*\b";

            values.Regex = new Regex(val);

            highlighting.Add(numbers);
            highlighting.Add(values);

            // Completion is wired only after _completionData has been filled by GetConfigOptions
            // above.
            TextEditor.TextArea.TextEntered += TextEditor_TextArea_TextEntered;
        }

        /// <summary>
        /// Reads every option of the version's table and returns the names, adding each distinct
        /// comma-separated value to values in upper case; any exception yields an empty array.
        /// </summary>
        private IEnumerable<string> GetConfigOptions(string version, ICollection<string> values)
        {
            try
            {
                string category;
                string description;

                // Picks the localized category and description columns from the first two letters
                // of the current language, falling back to English; a code shorter than two
                // characters throws and ends in the catch.
                switch (GTLangUtil.CurrentLang.ToLower().Substring(0,2))
                {
                    case "de":
                        category = "Category_de";
                        description = "Description_de";
                        break;
                    case "it":
                        category = "Category_it";
                        description = "Description_it";
                        break;
                    case "fr":
                        category = "Category_fr";
                        description = "Description_fr";
                        break;
                    default:
                        category = "Category_en";
                        description = "Description_en";
                        break;
                }

                // Where are the completion informations stored?
                var completeDb = Path.Combine(GTAppUtil.GetRootDir(), "software", "creoConfig.db");
                // Uses the normalized absolute path of creoConfig.db under the software folder of
                // the application root.
                var connectionString = "Data Source=" + GTFileUtil.NormalizePath(completeDb) +
                                       ";Version=3;Password=DB_PASSWORD_PLACEHOLDER;";
                using var dbConnection = new SQLiteConnection(connectionString);
                // open DB
                dbConnection.Open();
                // check if the version is available in the caching-db. If not, use the table registered
                // for the 5 first characters of the request.
                var sqlSelectVersion = "SELECT name FROM sqlite_master WHERE type = 'table' AND name = @name";

                using var execVersion = new SQLiteCommand(sqlSelectVersion, dbConnection);
                execVersion.Parameters.AddWithValue("@name", version);
                using var readVersion = execVersion.ExecuteReader();
                // If no table is named exactly after the version, the versions table maps the
                // first five characters to a table name; with several rows the last one read wins,
                // and a version shorter than five characters throws.
                if (!readVersion.HasRows)
                {
                    sqlSelectVersion = "SELECT Tablename FROM versions WHERE name = @name";
                    using var versionCommand = new SQLiteCommand(sqlSelectVersion, dbConnection);
                    versionCommand.Parameters.AddWithValue("@name", version.Substring(0, 5));
                    using var versionReader = versionCommand.ExecuteReader();
                    while (versionReader.Read())
                    {
                        version = Convert.ToString(versionReader["Tablename"]);
                    }
                }

                // Doubling embedded quotes keeps the table name a single quoted identifier, since
                // table names cannot be passed as SQL parameters.
                var table = "\"" + version.Replace("\"", "\"\"") + "\"";
                var sql = $"SELECT Name, ConfigValues, {category}, DefaultValue, {description} FROM {table}";

                 _completionData = new List<GTConfigProCompletionData>();
                using var ex = new SQLiteCommand(sql, dbConnection);
                using var reader = ex.ExecuteReader();
                var configOptions = new List<string>();
                while (reader.Read())
                {
                    var name = Convert.ToString(reader["Name"]);
                    var configValues = Convert.ToString(reader["ConfigValues"]);
                    var cat = Convert.ToString(reader[category]);
                    var defVal = Convert.ToString(reader["DefaultValue"]);
                    var desc = Convert.ToString(reader[description]);
                    configOptions.Add(name);
                    // Option entries store the lower-cased name, which the case-insensitive
                    // lookups in TextEntered compare against.
                    _completionData.Add(new GTConfigProCompletionData(name.ToLower(), desc, cat, defVal, configValues, 1));
                    // Empty items are dropped, so "yes,,no" gives "YES" and "NO", and a value
                    // already collected by any earlier option is not added twice.
                    var subItems = configValues.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var str in subItems.Where(s => !values.Contains(s.ToUpper())))
                    {
                        values.Add(str.ToUpper());
                    }
                }
                
                return configOptions.ToArray();
            }
            catch 
            {
                return Array.Empty<string>();
            }
        }

        private void LoadFile()
        {
            // Loading fires no document change in the handler below, so the buttons disabled next
            // stay off until the user edits.
            TextEditor.Load(File.Open(_configFile, FileMode.Open));
            SaveLocalBtn.IsEnabled = false;
            SaveServerBtn.IsEnabled = false;
        }

        /// <summary>
        /// Any edit, including one made by a completion, enables both save buttons.
        /// </summary>
        private void OnChanged(object sender, DocumentChangeEventArgs e)
        {
            SaveLocalBtn.IsEnabled = true;
            SaveServerBtn.IsEnabled = true;
        }

        private void Reload(object sender, RoutedEventArgs e)
        {
            LoadFile();
        }

        private void SaveLocal(object sender, RoutedEventArgs e)
        {
            // Writes at once unless sync is enabled and the UnderConstruction state is not set
            // yet; otherwise asks whether to pause sync first.
            if (!GTGlobals.AppStatus.Contains(GTAppStates.SyncEnabled) ||
                GTGlobals.AppStatus.Contains(GTAppStates.UnderConstruction))
                File.WriteAllText(_configFile, TextEditor.Document.Text);
            else
                Messenger.Default.Send(new GTAskUserMessage(
                                                            "Editor_Pause_Sync_Title",
                                                            "Editor_Pause_Sync_Text",
                                                            MessageDialogStyle.AffirmativeAndNegative,
                                                            ret =>
                                                            {
                                                                // Only a "yes" sets UnderConstruction; the file is
                                                                // written whichever button is pressed.
                                                                if (ret == MessageDialogResult.Affirmative)
                                                                    Messenger.Default.Send(new GTAddAppStatus(GTAppStates.UnderConstruction));
                                                                File.WriteAllText(_configFile, TextEditor.Document.Text);
                                                            },
                                                            GTAskUserMessage.YesNoDialogSettings));

            // The buttons are disabled as soon as the dialog is requested, before the user has
            // answered.
            SaveLocalBtn.IsEnabled = false;
            SaveServerBtn.IsEnabled = false;
        }

        private void SaveServer(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the first server marked IsMain; if none exists, First throws and the save
                // is skipped with the buttons left enabled.
                var srv = GTGlobals.GetSyncServer.First(x => x.IsMain);
                if (srv.TxtPath.IsEmpty()) return;
                // Strips the application root and leading backslashes, so root "C:\G" and file
                // "C:\G\cfg\config.pro" give "cfg\config.pro".
                var relativePath = _configFile.Replace(GTAppUtil.GetRootDir(), "").TrimStart('\\');
                // That relative path is placed under the server's text path and the application
                // system folder, giving for example "S:\txt\X\cfg\config.pro" with system "X".
                var sfnPath = Path.Combine(srv.TxtPath, GTAppUtil.GetAppSystem(), relativePath);
                File.WriteAllText(sfnPath, TextEditor.Document.Text);
                SaveLocalBtn.IsEnabled = false;
                SaveServerBtn.IsEnabled = false;
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Returns the current line's text from its start up to the completion window's end offset,
        /// trimmed.
        /// </summary>
        private string SearchOption()
        {
            try
            {
                var i = 1;
                var currentLine = string.Empty;
                while (!currentLine.StartsWith("\r") && !currentLine.StartsWith("\n"))
                {
                    // Each pass widens the substring one character to the left; for "abc\nfoo"
                    // with start and end offsets 7, the passes give "o", "oo", "foo" and then
                    // "\nfoo", which stops the loop and trims to "foo".
                    currentLine = TextEditor.Text.Substring(_completionWindow.StartOffset - i, _completionWindow.EndOffset - _completionWindow.StartOffset + i);
                    i++;
                }
                return currentLine.Trim();
            }
            catch
            {
                // On the first line no newline is ever reached, so Substring fails at a negative
                // start and an empty string is returned.
                return string.Empty;
            }
        }

        private void TextEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            // A newline never opens completion.
            if (e.Text == "\n") return;
            try
            {
                // An open window is reused, and its list is cleared below before it is filled
                // again.
                _completionWindow ??= new CompletionWindow(TextEditor.TextArea);
                _completionWindow.CloseWhenCaretAtBeginning = true;
                _completionWindow.CloseAutomatically = true;
                _completionWindow.Title = "Creo Parametric";
                var data = _completionWindow.CompletionList.CompletionData;
                data.Clear();
                // After a space or tab, the popup lists the allowed values of the option written
                // at the start of the line.
                if (e.Text == " " || e.Text == "\t")
                {
                    try
                    {
                        var option =  SearchOption();
                        // Trim drops the typed space, so the line text matches an option name; if
                        // no option matches, First throws and the popup is not shown.
                        var completionInfo = _completionData.First(x => x.Text.Equals(option, StringComparison.OrdinalIgnoreCase));
                        foreach (var value in completionInfo.Values.ToList())
                        {
                            // Looks for "value - " in the option's description, whose sentences
                            // were split onto separate lines by the constructor. For value "yes"
                            // in "Sets mode.\nyes - Enables it.", i is 11 and the next newline is
                            // missing, so the rest of the text from 11 becomes the tooltip.
                            var i = completionInfo.DescText.ToLower().IndexOf($"{value.ToLower()} - ");
                            if (i >= 0)
                            {
                                var k = completionInfo.DescText.IndexOf("\n",i);
                                // IndexOf returns -1 when no newline follows, which makes k - i
                                // negative and selects the take-to-end branch.
                                if (k - i < 0)
                                    data.Add(new GTConfigProCompletionData(value,completionInfo.DescText.Substring(i),1));
                                else
                                    data.Add(new GTConfigProCompletionData(value, completionInfo.DescText.Substring(i, k - i), 1));
                            }
                            else
                            {
                                data.Add(new GTConfigProCompletionData(value,null,1));
                            }
                                
                        }
                    }
                    catch {return;}
                }
                else
                {
                    // For other characters the popup lists option entries whose name starts with
                    // the line text; an empty line text matches every option.
                    var searchValue = SearchOption().Trim();
                    foreach (var comp in _completionData.Where(d => d.Text.StartsWith(searchValue,StringComparison.OrdinalIgnoreCase)))
                    {
                        data.Add(comp);
                    }
                }
                // An empty list hides the window rather than showing an empty popup.
                if (data.Count == 0)
                {
                    _completionWindow.Hide();
                    return;
                }
            }
            catch
            {
                // ignore
            }

            try
            {
                _completionWindow.Show();
                // Closing clears the field, so the next keystroke creates a fresh window.
                _completionWindow.Closed += delegate {
                    _completionWindow = null;
                };
            }
            catch
            {
                // ignore
            }

        }

        /// <summary>
        /// Completion entry for a config option or one of its values.
        /// </summary>
        public class GTConfigProCompletionData : ICompletionData
        {
            public object Content => Text;

            public object Description { get; private set; }

            public string DescText { get; private set; }

            public ImageSource Image => null;

            public double Priority { get; private set; }

            public string Text { get; private set; }
            
            public string[] Values { get; private set; }
            /// <summary>
            /// Builds a value entry whose Description is the given text, possibly null; DescText
            /// and Values stay null.
            /// </summary>
            public GTConfigProCompletionData(string text, string desc, double priority)
            {
                Text = text;
                Description = desc;
                Priority = priority;
            }

            /// <summary>
            /// Builds an option entry with a styled description; the default value and value list
            /// are lower-cased to match the lower-cased name.
            /// </summary>
            public GTConfigProCompletionData(string text, string desc, string cat, string defValue, string v, double priority)
            {
                Text = text;
                // Putting each sentence on its own line lets the value lookup in TextEntered stop
                // a value's text at the next newline.
                DescText = desc.Replace(". ", ".\n");
                Description = new GTStyledDescription(cat, defValue.ToLower(), v.ToLower(), DescText);
                Priority = priority;
                // Values splits the same comma list as GetConfigOptions, but lower-cased and with
                // empty items dropped.
                Values = v.ToLower().Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            }

            public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
            {
                // Only value entries with a description text replace the segment exactly; option
                // entries and value entries without a description also replace the one character
                // before the segment.
                if(Description is string)
                    textArea.Document.Replace(completionSegment.Offset, 
                                            completionSegment.Length, 
                                            Text);
                else
                    textArea.Document.Replace(completionSegment.Offset - 1, completionSegment.Length + 1,
                        Text);
            }
        }

        /// <summary>
        /// Highlighting brush backed by a frozen solid color brush.
        /// </summary>
        private sealed class GTCustomizedBrush : HighlightingBrush
        {
            /// <summary>
            /// A frozen brush cannot change, so the same instance can be returned for every text
            /// run without copies.
            /// </summary>
            private readonly SolidColorBrush _brush;

            public GTCustomizedBrush(Color color)
            {
                _brush = CreateFrozenBrush(color);
            }

            public override Brush GetBrush(ITextRunConstructionContext context)
            {
                return _brush;
            }

            public override string ToString()
            {
                return _brush.ToString();
            }

            private static SolidColorBrush CreateFrozenBrush(Color color)
            {
                var brush = new SolidColorBrush(color);
                brush.Freeze();
                return brush;
            }
        }

        /// <summary>
        /// Detaches both editor handlers when the page is finalized, and ignores any failure while
        /// doing so.
        /// </summary>
        ~GTConfigEdit()
        {
            try
            {
                TextEditor.Document.Changed -= OnChanged;
                TextEditor.TextArea.TextEntered -= TextEditor_TextArea_TextEntered;
            }
            catch
            {
                // ignore
            }
        }
    }

}
