/*
 * Describes a question dialog for the user: title and message keys, optional format replacements,
 * button style, callback and MahApps dialog settings. Title and Message are translated through
 * GTLangUtil on every read, so the replacements fill the translated text. Every constructor ends
 * in the first one, which builds DialogSettings by copying properties from the caller's settings,
 * or from the yes/no settings when none are given, onto a fresh standard settings object.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using Shared.i18n;

namespace Shared.Messages
{
    public class GTAskUserMessage
    {
        private readonly string _message;
        private readonly object _replacementsMessage;
        private readonly object _replacementsTitle;
        private readonly string _title;

        /// <summary>
        /// Callback and dialogSettings may be null; a null dialogSettings gives the affirmative and
        /// negative buttons the translated Yes and No texts.
        /// </summary>
        public GTAskUserMessage(string title, string message, MessageDialogStyle buttonStyle,
            Action<MessageDialogResult> callback = null, MetroDialogSettings dialogSettings = null)
        {
            ButtonStyle = buttonStyle;
            Callback = callback;

            // StandardDialogSettings returns a new instance on each read, so this message owns the
            // object and changing it affects no other message.
            var settings = StandardDialogSettings;
            CopyValues(settings, dialogSettings ?? YesNoDialogSettings);

            // The standard settings with the caller's, or the yes/no ones, copied over them.
            DialogSettings = settings;
            _title = title;
            _message = message;
        }

        public GTAskUserMessage(string title, string message, MessageDialogStyle buttonStyle,
            MetroDialogSettings dialogSettings) : this(title, message, buttonStyle, null, dialogSettings)
        {
        }

        /// <summary>
        /// Chains to the callback overload with a null callback.
        /// </summary>
        public GTAskUserMessage(string title, string message, object replacementsTitle, object replacementsMessage,
            MessageDialogStyle buttonStyle,
            MetroDialogSettings dialogSettings) : this(title, message, replacementsTitle, replacementsMessage, buttonStyle, null, dialogSettings)
        {
            _replacementsTitle = replacementsTitle;
            _replacementsMessage = replacementsMessage;
        }

        public GTAskUserMessage(string title, string message, object replacementsTitle, object replacementsMessage,
            MessageDialogStyle buttonStyle, Action<MessageDialogResult> callback = null, MetroDialogSettings dialogSettings = null)
            : this(title, message, buttonStyle, callback, dialogSettings)
        {
            _replacementsTitle = replacementsTitle;
            _replacementsMessage = replacementsMessage;
        }

        public MessageDialogStyle ButtonStyle { get; }
        public Action<MessageDialogResult> Callback { get; }

        public MetroDialogSettings DialogSettings { get; }

        /// <summary>
        /// Each replacement object is passed as a single format argument: a key whose text is
        /// "Delete {0}?" with replacement "Unit A" gives "Delete Unit A?".
        /// </summary>
        public string Message => GTLangUtil.GetTranslation(_message, _replacementsMessage);

        /// <summary>
        /// Returns a new instance with freshly translated button texts on each read, for callers to
        /// pass as dialogSettings.
        /// </summary>
        public static MetroDialogSettings OkCancelDialogSettings => new MetroDialogSettings
        {
            AffirmativeButtonText = GTLangUtil.GetTranslation("Global_Ok"),
            NegativeButtonText = GTLangUtil.GetTranslation("Global_Cancel")
        };

        private static MetroDialogSettings StandardDialogSettings => new MetroDialogSettings
        {
            AnimateHide = true,
            AnimateShow = true,
            ColorScheme = MetroDialogColorScheme.Accented
        };

        public string Title => GTLangUtil.GetTranslation(_title, _replacementsTitle);

        public WebBrowser WebBrowser { get; set; }

        /// <summary>
        /// Adds a translated Cancel as the first auxiliary button next to Yes and No.
        /// </summary>
        public static MetroDialogSettings YesNoAbortDialogSettings => new MetroDialogSettings
        {
            AffirmativeButtonText = GTLangUtil.GetTranslation("Global_Yes"),
            NegativeButtonText = GTLangUtil.GetTranslation("Global_No"),
            FirstAuxiliaryButtonText = GTLangUtil.GetTranslation("Global_Cancel")
        };

        public static MetroDialogSettings YesNoDialogSettings => new MetroDialogSettings
        {
            AffirmativeButtonText = GTLangUtil.GetTranslation("Global_Yes"),
            NegativeButtonText = GTLangUtil.GetTranslation("Global_No")
        };

        /// <summary>
        /// Reflects over the public properties of the static type T, not the runtime type, and only
        /// those with both a getter and a setter.
        /// </summary>
        private static void CopyValues<T>(T target, T source)
        {
            var t = typeof(T);

            var properties = t.GetProperties().Where(prop => prop.CanRead && prop.CanWrite);

            foreach (var prop in properties)
            {
                // Value-type properties are boxed and so never null, which means they are always
                // copied; only reference-type properties left null in the source keep the target's
                // value.
                var value = prop.GetValue(source, null);
                if (value != null)
                    prop.SetValue(target, value, null);
            }
        }
    }
}
