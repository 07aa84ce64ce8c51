/*
 * Collects log messages per project, keyed by project type and id, in one shared instance, and
 * writes them out on demand. Callers add messages with AddMessage and register a project with
 * LogProjectToFile. A later call to LogAllProjects then goes through each registered entry,
 * removes that project's GTProjectLog and has it write under the project name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GARDENOR.Shared.DApp.Generic;
using NLog;

namespace GARDENOR.Shared.Logging
{
    public sealed class GTProjectLogger
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly GTProjectLogger Instance = new GTProjectLogger();

        private readonly ConcurrentDictionary<GTProjectType, ConcurrentDictionary<long, GTProjectLog>>
            _projectLogMessageHolder = new ConcurrentDictionary<GTProjectType, ConcurrentDictionary<long, GTProjectLog>>();

        private readonly List<Tuple<long, GTProjectType, string>> _loggingQueue;

        /// <summary>
        /// One inner dictionary is created for every GTProjectType value, so the indexer in
        /// AddMessage and LogProject never misses a type.
        /// </summary>
        private GTProjectLogger()
        {
            _loggingQueue = new List<Tuple<long, GTProjectType, string>>();
            foreach (GTProjectType projType in (GTProjectType[]) Enum.GetValues(typeof(GTProjectType)))
            {
                _projectLogMessageHolder.TryAdd(projType, new ConcurrentDictionary<long, GTProjectLog>());
            }
        }

        public void AddMessage(long prjId, GTProjectType prjType, params string[] messages) => AddMessage(prjId, prjType, messages.ToList());

        public void AddMessage(long prjId, GTProjectType prjType, ConcurrentBag<string> logMessages) => AddMessage(prjId, prjType, logMessages.ToList());

        public void AddMessage(long prjId, GTProjectType prjType, List<string> logMessages)
        {
            // Creates the project's log on first use. TryAdd leaves an existing log in place if
            // another thread added one in between.
            if (!_projectLogMessageHolder[prjType].ContainsKey(prjId))
                _projectLogMessageHolder[prjType].TryAdd(prjId, new GTProjectLog());
            logMessages.ForEach(o =>
            {
                try
                {
                    _projectLogMessageHolder[prjType][prjId].Enqueue(o);
                }
                catch(Exception ex)
                {
                    Logger.Debug(ex);
                }
            });
        }

        /// <summary>
        /// Builds a 68-character banner with the name centred. For "Demo" the left pad is (66-4)/2
        /// = 31 and the right pad is 67-36 = 31, so the line is 1+31+4+31+1 = 68. A name longer
        /// than 66 characters gives a negative pad, and new string throws.
        /// </summary>
        public static string[] GenerateHeader(string prjName) =>
            new[]
            {
                string.Empty,
                string.Empty,
                new string('-', 68),
                $"-{new string(' ', 66)}-",
                $"-{new string(' ', (66 - prjName.Length) / 2)}{prjName}{new string(' ', 67 - ($"-{new string(' ', (66 - prjName.Length) / 2)}{prjName}").Length)}-",
                $"-{new string(' ', 66)}-",
                new string('-', 68),
                null
            };

        public static GTProjectLogger GetInstance() => Instance;

        public bool LogAllProjects()
        {
            // A failure for one project is swallowed so the rest still get written. Registered
            // entries are not removed here.
            foreach ((long id, GTProjectType type, string projName) in _loggingQueue.Where(x => x != null))
            {
                try
                {
                    LogProject(id, type, projName);
                }
                catch
                {
                }
            }

            return true;
        }

        public void LogProjectToFile(long  prjId, GTProjectType prjType, string prjName)
        {
            try
            {
                _loggingQueue.Add(new Tuple<long, GTProjectType, string>(prjId, prjType, prjName));
            }
            catch
            {
            }
        }

        private void LogProject(long prjId, GTProjectType prjType, string prjName)
        {
            // Removing the log means a later call for the same project writes only the messages
            // added since.
            _projectLogMessageHolder[prjType].TryRemove(prjId, out GTProjectLog projLog);
            projLog?.DoLog(prjName);
        }
    }
}
