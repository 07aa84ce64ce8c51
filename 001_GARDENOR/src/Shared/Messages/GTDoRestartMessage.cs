namespace Shared.Messages
{
    /// <summary>
    /// Restart is requested
    /// </summary>
    public class GTDoRestartMessage
    {
        /// <summary>
        /// Passed through unchanged to whichever handler performs the restart.
        /// </summary>
        public bool UseCurrentEnv { get; }

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="useCurrentEnv"></param>
        public GTDoRestartMessage(bool useCurrentEnv)
        {
            UseCurrentEnv = useCurrentEnv;
        }
    }
}
