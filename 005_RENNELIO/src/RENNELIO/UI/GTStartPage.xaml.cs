using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using cyrevo;
using cyrevo.Messages;
using cyrevo.UI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;

namespace RENNELIO.UI
{
    /// <summary>
    /// Main page: loads every option with the history of its values over the layers and lists it.
    /// A double click edits the option in the top flyout; Save reviews and writes the changes.
    /// </summary>
    public partial class GTStartPage
    {
        /// <summary>
        /// Language folder of the *message.txt files below gt_textpath ("german" or "usascii"),
        /// set by App from the arguments.
        /// </summary>
        public static string lang { get; set; } = "german";

        /// <summary>
        /// The option being edited; GTConfEditor reads it while it is built.
        /// </summary>
        public static GTConfigOption dataRow { get; set; }

        /// <summary>
        /// Kept so that its language-change registration stays alive.
        /// </summary>
        private static GT_CU_SQLiteReader _reader;

        public GTStartPage()
        {
            InitializeComponent();
            GTLog.LogCreate();
            _reader = new GT_CU_SQLiteReader();
            LoadLayers();
            OptionGrid.ItemsSource = ConfigOptions.Collection;
            CollectionViewSource.GetDefaultView(ConfigOptions.Collection).Filter = o => !((GTConfigOption)o).Hidden;
        }

        /// <summary>
        /// With refresh every option is read anew from the database and the layers, as after a
        /// save; the list then shows the current values.
        /// </summary>
        public static void ReFresh(bool refresh)
        {
            if (refresh)
            {
                ConfigOptions.Collection.Clear();
                GT_CU_SQLiteReader.ReadDb();
                LoadLayers();
            }
            CollectionViewSource.GetDefaultView(ConfigOptions.Collection).Refresh();
        }

        /// <summary>
        /// Puts the layers over the database defaults: paths and version, language texts,
        /// environment variables, then the cfg files of app, unit, project and user. The highest
        /// layer of each history wins; the theme message recolours the values by their pattern.
        /// </summary>
        private static void LoadLayers()
        {
            GTConfigHandler.StdPathGen("gt_binpath", @"..\text", @"..\conf", @"..\help");
            var langDir = Path.Combine(GTConfigHandler.CfgValReader("gt_textpath"), lang);
            if (Directory.Exists(langDir))
                new GTTxtInterpreter().TxtReader(langDir);
            new GTEnvVarReader().EnvVarConf();
            new GTCfgFiler().CfgPather();
            GTConfigHandler.SortByHistory();
            Messenger.Default.Send(new GTThemeChangedMessage());
        }

        private void OptionGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(OptionGrid.SelectedItem is GTConfigOption option))
                return;
            // Set before the editor is built, whose field initializers read it.
            dataRow = option;
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTConfEditor()));
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTSaveDialog()));
        }

        /// <summary>
        /// The list of all known options, shared by the whole program.
        /// </summary>
        public class ConfigOptions
        {
            public static ObservableCollection<GTConfigOption> Collection { get; } = new ObservableCollection<GTConfigOption>();
        }

        /// <summary>
        /// One option: its database default, description and pattern, the value in effect with
        /// the (value, source, layer) history it came from, and the commented alternatives of
        /// each layer.
        /// </summary>
        public class GTConfigOption : ObservableObject
        {
            private string _value;
            private string _change;
            private Brush _valueForeground;
            private Brush _valueForegroundSelected;

            public string Name { get; set; }

            public string Value
            {
                get => _value;
                set => Set(ref _value, value);
            }

            public string DefaultVal { get; set; }
            public string Description { get; set; }
            public string RegexVal { get; set; }

            /// <summary>
            /// Short tag of the layer the value comes from, e.g. "USER".
            /// </summary>
            public string Change
            {
                get => _change;
                set => Set(ref _change, value);
            }

            public bool Hidden { get; set; }
            public string ValueRange { get; set; }
            public List<Tuple<string, string, string>> HistoryVal { get; set; } = new List<Tuple<string, string, string>>();
            public List<AltVal> AppAltValues { get; } = new List<AltVal>();
            public List<AltVal> UnitAltValues { get; } = new List<AltVal>();
            public List<AltVal> ProjectAltValues { get; } = new List<AltVal>();
            public List<AltVal> UserAltValues { get; } = new List<AltVal>();

            public Brush ValueForeground
            {
                get => _valueForeground;
                set => Set(ref _valueForeground, value);
            }

            public Brush ValueForegroundSelected
            {
                get => _valueForegroundSelected;
                set => Set(ref _valueForegroundSelected, value);
            }

            /// <summary>
            /// Returns the live list of the layer, which callers fill and clear; a layer other
            /// than app, unit, project and user gets a new empty list.
            /// </summary>
            public List<AltVal> AltColByLayer(string layer)
            {
                switch (layer)
                {
                    case "app":
                        return AppAltValues;
                    case "unit":
                        return UnitAltValues;
                    case "project":
                        return ProjectAltValues;
                    case "user":
                        return UserAltValues;
                    default:
                        return new List<AltVal>();
                }
            }

            public bool CheckRegExp(string value)
            {
                return Regex.IsMatch(value, RegexVal);
            }

            /// <summary>
            /// An alternative value, written as a ";name=value" comment line in the layer's file.
            /// </summary>
            public class AltVal
            {
                public string CfgName { get; set; }
                public string CfgValue { get; set; }
                public string CfgLayer { get; set; }
            }
        }
    }
}
