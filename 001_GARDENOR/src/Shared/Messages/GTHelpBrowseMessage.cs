/*
 * Message holding a help destination; Destination turns it into a help file location through
 * GTAppUtil.GetHelpFile on every read.
 */
using Shared.Util;

namespace Shared.Messages
{
    /// <summary>
    /// Change help url
    /// </summary>
    public class GTHelpBrowseMessage
    {
        private readonly string _destination;

        public string Destination => GTAppUtil.GetHelpFile(_destination);

        public GTHelpBrowseMessage(string destination)
        {
            _destination = destination;
        }
    }
}
