/*
 * Empty marker message; only its type carries meaning.
 */
namespace RENNELIO.Messages {
    internal class GTLangChangedMessage {
        public GTLangChangedMessage() { }
    }
}
