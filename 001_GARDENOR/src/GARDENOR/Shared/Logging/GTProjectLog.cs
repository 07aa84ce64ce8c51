/*
 * Collects log lines in a thread-safe queue and writes them to NLog as one block that ends with a
 * boxed footer naming the project. Reading the queue does not remove lines, and errors while
 * writing them are ignored.
 */
using System.Collections.Concurrent;
using NLog;

namespace GARDENOR.Shared.Logging
{
    public class GTProjectLog : ConcurrentQueue<string>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void DoLog(string prjName)
        {
            try
            {
                foreach (var line in this)
                {
                    Logger.Info(line);
                }
            }
            catch
            {
                // ignored
            }
            finally
            {
                LogFooter(prjName);
            }
        }

        private static void LogFooter(string prjName)
        {
            Logger.Info("{0}", new string('-', 68));
            var text = "End of project " + prjName;

            // Centers the text in a 68-character row: "End of project A" has 16 characters, so 25
            // spaces sit on each side between the end dashes.
            var s = "-" + new string(' ', (66 - text.Length) / 2 ) + text;
            var s2 = s + new string(' ', 67 - s.Length) + "-";

            Logger.Info("{0}", s2);
            Logger.Info("{0}", new string('-', 68));
            Logger.Info("{0}", string.Empty);
        }
    }
}
