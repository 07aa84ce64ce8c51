/*
 * Message carrying a requested window state; the parameterless constructor leaves State null.
 */
using System.Windows;

namespace Shared.Messages
{
    public class GTWindowStateMessage
    {
        public WindowState? State { get; }

        public GTWindowStateMessage(WindowState state)
        {
            State = state;
        }

        public GTWindowStateMessage()
        {}
    }
}
