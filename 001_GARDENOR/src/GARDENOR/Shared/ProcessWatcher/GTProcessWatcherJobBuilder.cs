/*
 * Supplies the process watcher job with a trigger that fires at once and then every 10 seconds
 * without end.
 */
using Quartz;
using Quartz.Impl.Matchers;

namespace GARDENOR.Shared.ProcessWatcher
{
    class GTProcessWatcherJobBuilder
    {
        private const string Key = "GTProcessWatcherJobBuilder";

        public IJobDetail Job { get; }

        public JobKey JobKey { get; }

        public ITrigger Trigger { get; }

        public GTProcessWatcherJobBuilder()
        {
            JobKey = new JobKey(Key.GetHashCode().ToString(), Key);

            // The job is built without an identity, so Quartz chooses its key, which is not the
            // JobKey value above.
            Job = JobBuilder.Create<GTProcessWatcherJob>().Build();

            Trigger = TriggerBuilder.Create().WithIdentity(Key.GetHashCode().ToString(), Key).StartNow()
                .WithSimpleSchedule(s => s.WithIntervalInSeconds(10).RepeatForever()).Build();
        }
    }
}
