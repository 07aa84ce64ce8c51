/*
 * Keeps string settings in a dictionary that subclasses load and save. The constructor calls Read
 * and then registers SaveAtEnd for the pre-shutdown message. Set and Remove change the dictionary
 * and call Write on every call, and Set also sends a change message.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using Shared.Messages;

namespace Shared.Config
{
    public abstract class GTAbstractConfig
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        protected readonly Dictionary<string, string> Config = new Dictionary<string, string>();

        protected GTAbstractConfig()
        {
            // Read is called from the base constructor, so it runs before the body of any subclass
            // constructor.
            this.Read();
            Messenger.Default.Register<GTPreShutdownMessage>(this, new Action<GTPreShutdownMessage>(this.SaveAtEnd));
        }

        protected abstract void Read();

        protected abstract void SaveAtEnd(GTPreShutdownMessage obj);

        protected abstract void Write();

        public string Get(string key, string defaultValue = null) => this.Config.ContainsKey(key) ? this.Config[key] : defaultValue;

        public void Remove(string key)
        {
            if (this.Config.ContainsKey(key))
                this.Config.Remove(key);
            // Write runs even when the key was absent, so the file is rewritten unchanged.
            this.Write();
        }

        public void Set(string key, string value)
        {
            GTAbstractConfig.Logger.Debug("Set {0} to {1}", (object) key, (object) value);
            this.Config[key] = value;
            this.Write();
            Messenger.Default.Send(new GTConfigChangeMessage(key, value, this.Config[key]));
        }
    }
}
