/*
 * Immutable message carrying a single integer progress value.
 */
namespace RENNELIO.Messages {
    internal class GTProgressMessage {

        public GTProgressMessage(int progress) {
            Progress = progress;
        }

        public int Progress { get; }
    }
}
