/*
 * Message to show or hide the app information; Tab selects a tab and defaults to 0.
 */
namespace Shared.Messages
{
    /// <summary>
    /// Show/Hide the app information
    /// </summary>
    public class GTShowAppInformation
    {
        public bool Show { get; }
        public int Tab { get; }

        public GTShowAppInformation(bool show, int tab = 0)
        {
            Show = show;
            Tab = tab;
        }
    }
}
