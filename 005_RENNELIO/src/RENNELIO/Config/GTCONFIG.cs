using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Globalization;
using System.IO;
using Microsoft.Win32;
using System.Security.Principal;
using System.Linq;
using System.Windows.Threading;

namespace RENNELIO.Config
{
    // The logic of this class reads and updates the config.cfg file holding the settings of the application itself
    public class GTConfig
    {
        #region Attribute
        public const string ConfigFile = "config.cfg";
        public const string GT = "GENIUS_TOOLS";
        public const string Galrora = "GALRORA";

        private readonly string _configPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Galrora, GT, "GTCU");
        //GetFolderPath = Returns the path to the objetct inside of "Path" (1)
        //SpecialFolder = Gets the path specified by the enumeration (2) which is the ApplicationData Folder (1)

        private readonly Dictionary<string, string> _config = new Dictionary<string, string>();
        //saves config path and config values internally
        #endregion
        #region Constructor/GetSet
        public GTConfig()
        {
            // Reads preferences before subscribing, so the shutdown save always writes what was
            // loaded plus later Set calls.
            Read(GetConfigFile());
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Messages.GTPreShutdownMessage>(this, SaveAtEnd);
        }

        /// <summary>
        /// Missing keys give defaultValue, null when omitted; stored values are returned unchanged.
        /// </summary>
        public string Get(string key, string defaultValue = null)
        {
            return _config.ContainsKey(key) ? _config[key] : defaultValue;
        }

        public void Set(string key, string value)
        {
            _config[key] = value;
        }
        #endregion

        private string GetConfigFile()
        {
            return Path.Combine(_configPath, ConfigFile);
        }
        #region Read Config
        private void Read(string file)
        { 

            // With no file, only lang and theme are seeded; nothing is written until shutdown.
            if (!Directory.Exists(_configPath) || !File.Exists(file))
            {
                _config["lang"] = CultureInfo.CurrentUICulture.Name;
                _config["theme"] = "BlueTheme";
                return;
            }

            _config.Clear();

            using (var fileStream = File.OpenRead(file))
            {
                using (var reader = new BinaryReader(fileStream))
                {
                    // Layout is an Int32 count followed by that many length-prefixed key and value
                    // strings, matching WriteFile.
                    var size = reader.ReadInt32();

                    for (var i = 0; i < size; i++)
                    {
                        var key = reader.ReadString();
                        var value = reader.ReadString();
                        // Indexer assignment means a repeated key keeps its last value instead of
                        // throwing.
                        _config[key] = value;
                        //converts binary config file into (key,value) usable by read function

                    }
                }
            }
        }
        #endregion

        private void SaveAtEnd(Messages.GTPreShutdownMessage obj)
        {
            Write();
        }
        #region Write Config
        private void Write()
        {
            WriteFile(_configPath, GetConfigFile());
        }

        private void WriteFile(string configPath, string file)
        {
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }

            // OpenWrite does not truncate, so a shorter new payload leaves old trailing bytes; the
            // count prefix keeps Read from reaching them.
            using (var fileStream = File.OpenWrite(file))
            {
                using (var writer = new BinaryWriter(fileStream))
                {
                    writer.Write(_config.Count);
                    //description before content so the reader knows, how my times he has to read

                    foreach (var entry in _config)
                    {
                        writer.Write(entry.Key);
                        writer.Write(entry.Value);
                        //converts (key,value) into binary and saves it in "Config" folder
                    }
                
                }
            }
        }
        #endregion
    }
}
