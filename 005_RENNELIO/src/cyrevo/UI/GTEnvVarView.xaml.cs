/*
 * Collects the names written between percent signs in the start page's config option values into
 * one static observable collection shown in a grid. Each name is lowercased and paired with the
 * reader's value for it, or with null when that value is blank. The constructor binds the grid to
 * the collection, fills it, and sends a flyout message that carries a CleanUp callback. The close
 * button also runs CleanUp and then hides the flyout. CleanUp drops rows with blank names, turns
 * blank values into null and logs every row.
 */
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using RENNELIO.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace cyrevo.UI
{
    /// <summary>
    ///     Interaction logic for GTEnvVarView.xaml
    /// </summary>
    public partial class GTEnvVarView : UserControl
    {
        public static void EnvVarGetter()
        {
            // instantiates envvars from all varreferencing configoptions
            foreach (var Config in GTStartPage.ConfigOptions.Collection)
            {
                // Only values holding at least one percent sign can reference a variable.
                if (Config.Value.Contains('%'))
                {
                    var testEV = "";
                    var envvarval = "";
                    // The lazy pattern pairs percent signs from left to right: "%HOME%\x\%Temp%"
                    // gives "%HOME%" and "%Temp%", which become "home" and "temp", while "%a%b%"
                    // gives only "%a%".
                    var r = new System.Text.RegularExpressions.Regex("%(.+?)%");
                    var mc = r.Matches(Config.Value);
                    for (var i = 0; i < mc.Count; i++)
                    {
                        testEV = mc[i].ToString().Trim('%').ToLower();
                        envvarval = GTEnvVarReader.EnvVarRead(testEV);
                        // Skips a name already in the collection or equal to a config option's
                        // name, so running this again after a refill adds no duplicates.
                        if (!EnvVars.Any(k => k.Name == testEV) && !GTStartPage.ConfigOptions.Collection.Any(y => y.Name == testEV))
                        {
                            // A blank read still adds the name, as a row whose value is null.
                            if (!string.IsNullOrWhiteSpace(envvarval))
                                EnvVars.Add(new KeyValue { Name = testEV, Value = envvarval });
                            else
                                EnvVars.Add(new KeyValue { Name = testEV, Value = null });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One grid row, holding a variable name and its value.
        /// </summary>
        public class KeyValue
        {
            public string Name { get; set; }

            public string Value { get; set; }

            public bool Valid { get; set; }
        }

        public GTEnvVarView()
        {
            InitializeComponent();
            // The grid is bound to the shared static collection, so rows from earlier instances
            // are still shown.
            EnvVarGrid.DataContext = EnvVars;
            EnvVarGetter();
            // CleanUp is handed over as a callback in the flyout message rather than being run
            // here.
            Messenger.Default.Send(new GTShowFlyout(delegate
            {
                CleanUp();
            }));
        }

        private void CleanUp()
        {
            // ToList iterates a snapshot, so removing rows from EnvVars inside the loop does not
            // break the enumeration.
            foreach (var envvar in EnvVars.ToList())
            {
                if (string.IsNullOrWhiteSpace(envvar.Name))
                {
                    EnvVars.Remove(envvar);
                }
                if (string.IsNullOrWhiteSpace(envvar.Value))
                {
                    envvar.Value = null;
                }
            }
            EnvVarLog();
        }

        /// <summary>
        /// Static and created once, so every instance and both static methods work on the same
        /// rows.
        /// </summary>
        public static ObservableCollection<KeyValue> EnvVars { get; } = new ObservableCollection<KeyValue>();

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            EnvVars.Add(new KeyValue());
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first because removing rows from EnvVars changes
            // SelectedItems while it is being enumerated.
            List<KeyValue> i = new List<KeyValue>();
            foreach (KeyValue item in EnvVarGrid.SelectedItems)
            {
                i.Add(item);
            }
            foreach (var y in i)
            {
                EnvVars.Remove(y);
            }
        }

        private void DeleteAll_Click(object sender, RoutedEventArgs e)
        {
            // Clearing and then refilling discards rows added by hand and brings back only the
            // names referenced by config options.
            EnvVars.Clear();
            EnvVarGetter();
        }

        public static void EnvVarLog()
        {
            GTLog.Logger("\r\n\r\n*** EnvVars ***\r\n");
            foreach (var item in EnvVars)
            {
                GTLog.Logger(item.Name + " | " + item.Value);
            }
        }

        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            CleanUp();
            // Tidies the rows before hiding the top flyout.
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, false));
        }
    }
}
