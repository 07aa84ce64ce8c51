namespace Shared.Messages
{
    /// <summary>
    /// Change database selection
    /// </summary>
    internal class GTChangeDatabaseMessage
    {
        /// <summary>
        /// Both flags are fixed at construction.
        /// </summary>
        public bool Show { get; }

        /// <summary>
        /// Application of any shall be shutdown
        /// </summary>
        public bool ShutdownOnCancel { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="show"></param>
        /// <param name="shutdownOnCancel"></param>
        public GTChangeDatabaseMessage(bool show, bool shutdownOnCancel)
        {
            Show = show;
            ShutdownOnCancel = shutdownOnCancel;
        }
    }
}
