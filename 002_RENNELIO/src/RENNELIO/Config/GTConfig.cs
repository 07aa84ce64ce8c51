/*
 * Keeps the application's settings as string pairs in memory. They are loaded once from a binary
 * config.cfg under the roaming AppData folder and written back when a GTPreShutdownMessage
 * arrives. Get and Set only touch the dictionary, so changes reach disk only through that message.
 * The file holds an Int32 entry count followed by each key and value as length-prefixed strings,
 * and Read and WriteFile must keep that same order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.i18n;
using RENNELIO.Messages;
using RENNELIO.Themes;

namespace RENNELIO.Config
{
    public class GTConfig
    {


        #region public region
        public const string ConfigFile = "config.cfg";
        public const string GT = "GENIUS_TOOLS";
        public const string Galrora = "GALRORA";
        /// <summary>
        /// Resolves to ApplicationData\GALRORA\GENIUS_TOOLS\GT_DBC; the folder may not exist until
        /// the first write.
        /// </summary>
        private readonly string _configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Galrora, GT, "GT_DBC");
        private readonly Dictionary<string, string> _config = new Dictionary<string, string>();
        #endregion

        



        public GTConfig()
        {
            Read(this.GetConfigFile());

            // Without this registration nothing is saved; the handler is tied to this instance.
            Messenger.Default.Register<GTPreShutdownMessage>(this, this.SaveAtEnd);
        }

        /// <summary>
        /// Get the value for given key from the config.cfg
        /// </summary>
        /// <param name="key">Key-String</param>
        /// <param name="defaultValue">Default-Value if key was not found</param>
        /// <returns></returns>
        public string Get(string key, string defaultValue = null)
        {
            // A missing key yields defaultValue, which is null unless a value is given.
            return _config.ContainsKey(key) ? _config[key] : defaultValue;
        }

        /// <summary>
        /// Set the value for a key to given Value
        /// </summary>
        /// <param name="key">Key-String</param>
        /// <param name="value">New value which shall be set</param>
        public void Set(string key, string value)
        {
            // Adds the key or replaces its current value.
            _config[key] = value;
        }

        private string GetConfigFile()
        {
            return Path.Combine(_configPath, ConfigFile);
        }

        /// <summary>
        /// Read the config.cfg-File
        /// </summary>
        /// <param name="file"></param>
        private void Read(string file)
        {
            // With no folder or file yet, only lang (the current UI culture name, e.g. "de-DE")
            // and theme ("BlueTheme") are seeded; they are written at the first shutdown.
            if (!Directory.Exists(this._configPath) || !File.Exists(file))
            {
                this._config["lang"] = CultureInfo.CurrentUICulture.Name;
                this._config["theme"] = "BlueTheme";
                return;
            }

            // Drops anything set earlier, so the file becomes the only source.
            this._config.Clear();

            using (var stream = File.OpenRead(file))
            using (var reader = new BinaryReader(stream))
            {
                // If the file holds fewer pairs than this count, ReadString throws
                // EndOfStreamException, which is not caught here.
                var size = reader.ReadInt32();
                for (int index = 0; index < size; index++)
                {
                    var key = reader.ReadString();
                    var value = reader.ReadString();
                    this._config[key] = value;
                }
            }
        }

        private void SaveAtEnd(GTPreShutdownMessage obj)
        {
            Write();
        }

        /// <summary>
        /// Writing the config.cfg-File
        /// </summary>
        private void Write()
        {
            this.WriteFile(this._configPath, this.GetConfigFile());
        }

        private void WriteFile(string configPath, string file)
        {
            // Creates the folder on the first save.
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);
            using (var stream = File.OpenWrite(file))
            using (var writer = new BinaryWriter(stream))
            {
                writer.Write(this._config.Count);
                foreach (var entry in this._config)
                {
                    writer.Write(entry.Key);
                    writer.Write(entry.Value);
                }
            }
        }
    }
}
