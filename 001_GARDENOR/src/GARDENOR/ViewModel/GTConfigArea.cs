/*
 * Wraps a translation key as a bindable label. Value reads the translation of Key, and a write to
 * Value replaces Key. Each GTLangChangeMessage raises a change for Value, so the shown text
 * follows the current language.
 */
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;
using Shared.ViewModel;
using Shared.i18n;

namespace GARDENOR.ViewModel
{
    public class GTConfigArea : GTBindableBaseNoValidation
    {
        public string Key { get; set; }

        public string Value
        {
            get => GTLangUtil.GetTranslation(Key);
            set => Key = value;
        }

        public GTConfigArea(string key)
        {
            Key = key;
            Messenger.Default.Register<GTLangChangeMessage>(this, LangChanged);
        }

        private void LangChanged(GTLangChangeMessage obj)
        {
            RaisePropertyChanged(nameof(Value));
        }
	}
}
