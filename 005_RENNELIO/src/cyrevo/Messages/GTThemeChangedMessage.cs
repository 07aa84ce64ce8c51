/*
 * Defines a message type with no members, so it carries no data.
 */
namespace cyrevo.Messages {
    public class GTThemeChangedMessage {
    }
}
