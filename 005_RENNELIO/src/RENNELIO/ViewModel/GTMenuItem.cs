/*
 * Bindable menu entry holding a command, an icon, an enabled flag, an optional navigation target,
 * and a text and tooltip kept as translation keys. Each instance registers for
 * GTLangChangedMessage, so a language switch raises change notifications for Text and Tooltip.
 * Bindings then re-read them and get the new translation.
 */
using RENNELIO.i18n;
using RENNELIO.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace RENNELIO.ViewModel
{
    public class GTMenuItem : GTBindableBase
    {
        private GTDelegateCommand _command;

        private object _icon;
        private bool _isEnabled = true;
        private System.Uri _navigationDestination;

        private string _text;

        private string _tooltip;

        public GTMenuItem()
        {
            Messenger.Default.Register<GTLangChangedMessage>(this, LangChanged);
        }

        public GTDelegateCommand Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }

        public override string Error => string.Empty;

        public object Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set => SetProperty(ref _isEnabled, value);
        }

        /// <summary>
        /// Uses the backing field, so the "/" fallback of NavigationDestination does not count as a
        /// target.
        /// </summary>
        public bool IsNavigation => _navigationDestination != null;

        public System.Uri NavigationDestination
        {
            // Never null: an unset destination yields a new relative "/" URI on each read, so
            // callers such as GetItem can call Equals on it directly.
            get => _navigationDestination ?? new System.Uri("/", System.UriKind.RelativeOrAbsolute);
            set => SetProperty(ref _navigationDestination, value);
        }

        public string Text
        {
            // Translated on every read, while the setter stores and compares the raw key.
            get => GTLangUtil.GetTranslation(_text);
            set => SetProperty(ref _text, value);
        }

        public string Tooltip
        {
            get => GTLangUtil.GetTranslation(_tooltip);
            set => SetProperty(ref _tooltip, value);
        }

        public override string this[string columnName] => null;

        protected override void ChangeSetting(string propertyName)
        {
        }

        private void LangChanged(GTLangChangedMessage obj)
        {
            RaisePropertyChanged(nameof(Text));
            RaisePropertyChanged(nameof(Tooltip));
        }
    }
}
