/*
 * Message describing a restart: a timeout, an executable and a database, all fixed at
 * construction.
 */
namespace Shared.Messages
{
    internal class GTRestartMessage
    {
        public string Database { get; }
        public string Executable { get; }
        public int Timeout { get; }

        public GTRestartMessage(int timeout, string executable, string database) : this(timeout)
        {
            Executable = executable;
            Database = database;
        }

        /// <summary>
        /// Private, so every instance comes through the public constructor with all three values.
        /// </summary>
        private GTRestartMessage(int timeout)
        {
            Timeout = timeout;
        }
    }
}
