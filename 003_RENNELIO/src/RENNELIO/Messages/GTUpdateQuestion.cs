/*
 * Message holding a title and text; unlike the other messages, both stay settable after
 * construction.
 */
namespace RENNELIO.Messages {
    class GTUpdateQuestion {
        public GTUpdateQuestion ( string title, string message ) {
            Title = title;
            Message = message;
        }

        public string Title { get; set; }
        public string Message { get; set; }
    }
}
