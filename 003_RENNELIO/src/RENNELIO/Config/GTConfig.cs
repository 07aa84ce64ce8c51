/*
 * Holds string settings in a dictionary and persists them in a binary file under the roaming
 * application-data folder. The constructor loads that file, or seeds language and theme defaults
 * when the folder or file is missing. It also registers for the pre-shutdown message. Get and Set
 * touch only memory, so changes reach disk solely through the write done on that message.
 */
using RENNELIO.Config;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.Messages;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.Config {
    public class GTConfig {
        public const string GT = "GENIUS_TOOLS";
        public const string Galrora = "GALRORA";
        public const string AppName = "Material Browser";
        public const string ConfigFile = "config.cfg";
        
        /// <summary>
        /// Resolves to ApplicationData\GALRORA\GENIUS_TOOLS\Material Browser; config.cfg sits
        /// inside it.
        /// </summary>
        private readonly string _configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Galrora, GT, AppName);
        private readonly Dictionary<string, string> _config = new Dictionary<string, string>();

        public GTConfig() {
            Read(GetConfigFile());
            Messenger.Default.Register<GTPreShutdownMessage>(this, SaveAtEnd);
            
        }

        /// <summary>
        /// Missing keys yield defaultValue, which is null when omitted, so callers that dereference
        /// the result rely on the key existing.
        /// </summary>
        public string Get(string key, string defaultValue = null) {
            if (!_config.ContainsKey(key))
                return defaultValue;
            return _config[key];
        }

        public void Set(string key, string value) {
            _config[key] = value;
        }

        private string GetConfigFile() {
            return Path.Combine(_configPath, ConfigFile);
        }
        

        private void Read(string file) {
            // Check if directory is available
            if (!Directory.Exists(_configPath) || !File.Exists(file)) {
                // Create default
                _config["lang"] = CultureInfo.CurrentUICulture.Name;
                // Defaults stay in memory only until the shutdown write stores them.
                _config["theme"] = "BlueTheme";
                return;
            }

            // Read available config
            _config.Clear();
            using (FileStream streamReader = File.OpenRead(file)) {
                using (BinaryReader binaryReader = new BinaryReader(streamReader)) {
                    // Layout: an Int32 entry count, then that many key/value string pairs, each
                    // length-prefixed by BinaryReader. A truncated file throws
                    // EndOfStreamException out of the constructor.
                    for (int count = binaryReader.ReadInt32(), i = 0; i < count; i++) {
                        string key = binaryReader.ReadString();
                        string value = binaryReader.ReadString();
                        // A repeated key keeps its last value.
                        _config[key] = value;
                    }
                }
            }
        }

        private void SaveAtEnd(GTPreShutdownMessage obj) {
            Write();
        }

        private void Write() {
            WriteFile(_configPath, GetConfigFile());
        }
        
        private void WriteFile(string configPath, string file) {
            // Check if directory is available
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            using (FileStream streamWriter = File.OpenWrite(file)) {
                using (BinaryWriter binaryWriter = new BinaryWriter(streamWriter)) {
                    // Same layout Read expects: count first, then each key followed by its value.
                    binaryWriter.Write(_config.Count);
                    foreach (KeyValuePair<string, string> keyValuePair in _config) {
                        binaryWriter.Write(keyValuePair.Key);
                        binaryWriter.Write(keyValuePair.Value);
                    }
                }
            }
        }
    }
}
