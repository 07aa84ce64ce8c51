/*
 * View model for one menu entry, bound by the menu views. Text and Tooltip store keys and
 * translate them on every read. Each item subscribes to GTLangChangedMessage when constructed, and
 * on that message raises change notifications so bindings re-read the translated strings. Items
 * without a destination are treated as commands rather than navigation.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using GT_Material_Browser.ViewModel.Base;
using RENNELIO.i18n;
using RENNELIO.Messages;

namespace RENNELIO.ViewModel
{
    public class GTMenuItem : GTBindableBaseNoValidation
    {
        private GTDelegateCommand _command;
        private bool _isEnabled = true;
        private object _icon;
        private Uri _navigationDestination;
        private string _text;
        private string _tooltip;

        public GTDelegateCommand Command
        {
            get => _command;
            set => SetProperty(ref _command, value);
        }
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
        /// Tests the backing field, not the property, so the "/" fallback below never counts as
        /// navigation.
        /// </summary>
        public bool IsNavigation => _navigationDestination != null;

        public Uri NavigationDestination
        {
            // When no destination is set, a fresh relative "/" Uri is built on each read instead
            // of null.
            get => _navigationDestination ?? new Uri("/", UriKind.RelativeOrAbsolute);
            set => SetProperty(ref _navigationDestination, value);
        }

        public string Text
        {
            get => GTLangUtil.GetTranslation(_text);
            set => SetProperty(ref _text, value);
        }

        public string Tooltip
        {
            get => GTLangUtil.GetTranslation(_tooltip);
            set => SetProperty(ref _tooltip, value);
        }

        public GTMenuItem()
        {
            Messenger.Default.Register<GTLangChangedMessage>(this, LangChanged);
        }

        protected override void ChangeSetting(string propertyName)
        {
        }

        private void LangChanged(GTLangChangedMessage obj)
        {
            // These strings must match the property names exactly, or bound text stays in the old
            // language.
            RaisePropertyChanged("Text");
            RaisePropertyChanged("Tooltip");
        }
    }
}
