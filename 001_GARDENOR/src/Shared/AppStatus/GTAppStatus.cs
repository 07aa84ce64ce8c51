/*
 * Keeps a list of active application states with no duplicates. Whenever a state is actually added
 * or removed, it sends a GTAppStatusChangedMessage through the default MVVM Light messenger;
 * ThrowAppStatusChanged sends one without any change.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;

namespace Shared.AppStatus
{

    public class GTAppStatus : List<GTAppStates>
    {
        private static readonly object Lock = new object();

        /// <summary>
        /// Hides List.Add, so a call made through a List&lt;GTAppStates&gt; or IList reference
        /// skips both the duplicate check and the message. A state that is already present is
        /// ignored silently.
        /// </summary>
        public new void Add(GTAppStates state)
        {
            if (Contains(state))
                return;

            lock (Lock)
            {
                base.Add(state);
                // The property name is the enum's integer value as text: a state with value 3
                // gives "3". The message is sent while the static lock is held, and that lock is
                // shared by all instances.
                Messenger.Default.Send(new GTAppStatusChangedMessage(this,
                    new System.ComponentModel.PropertyChangedEventArgs(((int)state).ToString())));
            }
        }

        public new void Remove(GTAppStates state)
        {
            lock (Lock)
            {
                bool result = base.Remove(state);
                // Removing a state that is not in the list sends no message.
                if (result)
                    Messenger.Default.Send(new GTAppStatusChangedMessage(this,
                        new System.ComponentModel.PropertyChangedEventArgs(((int)state).ToString())));
            }
        }

        public void ThrowAppStatusChanged()
        {
            // An empty property name tells receivers that any state may have changed.
            Messenger.Default.Send(new GTAppStatusChangedMessage(this,
                    new System.ComponentModel.PropertyChangedEventArgs(String.Empty)));
        }
    }
}
