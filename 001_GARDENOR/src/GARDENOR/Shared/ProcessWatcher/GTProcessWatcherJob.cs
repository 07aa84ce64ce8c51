/*
 * Quartz job that, on each run, creates a new instance of every GTGenericProcessWatcher subclass
 * through its parameterless constructor and lets it check its process.
 */
using GARDENOR.Shared.ProcessWatcher;
using Quartz;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GARDENOR.Shared.ProcessWatcher
{
    class GTProcessWatcherJob : IJob
    {
        public Task Execute(IJobExecutionContext context)
        {
            InitSyncher(GTClassUtil.GetClassesOfType(typeof(GTGenericProcessWatcher)).ToList());
            // The work is done synchronously above; the returned task only completes after a short
            // delay.
            return Task.Delay(1);
        }

        private static void InitSyncher(IEnumerable<Type> watcherTypeList)
        {
            foreach (var watcher in watcherTypeList.Select(watcherType => (GTGenericProcessWatcher)Activator.CreateInstance(watcherType)))
            {
                watcher.Watch();
            }
        }
    }
}
