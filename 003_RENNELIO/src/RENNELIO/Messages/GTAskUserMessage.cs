/*
 * Immutable payload describing a question dialog. It holds a title, text, MahApps button style and
 * optional dialog settings. It also holds an optional callback that takes the MessageDialogResult
 * of the button pressed.
 */
using System;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.Messages {
    internal class GTAskUserMessage {

        internal GTAskUserMessage(string title, string message, MessageDialogStyle buttonStyle, Action<MessageDialogResult> callback = null, MetroDialogSettings dialogSettings = null) {
            Title = title;
            Message = message;
            ButtonStyle = buttonStyle;
            Callback = callback;
            DialogSettings = dialogSettings;
        }

        public MessageDialogStyle ButtonStyle { get; }
        public Action<MessageDialogResult> Callback { get; }
        public MetroDialogSettings DialogSettings { get; }

        public string Message { get; }
        public string Title { get; }
    }
}
