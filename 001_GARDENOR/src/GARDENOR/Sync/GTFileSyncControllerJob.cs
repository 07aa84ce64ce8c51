/*
 * Builds the Quartz job and trigger for GTSyncController. The constructor sends
 * GTStartMessengerMsg, then creates a job under the key SyncController/SyncController, carrying
 * the configured interval in its data map, and a trigger with the same name and group that fires
 * every 30 seconds forever. Job and Trigger are only built here, not scheduled. Stop asks
 * GTQuartzScheduler to stop the job by its key.
 */
using GalaSoft.MvvmLight.Messaging;
using  GARDENOR.Shared.Quartz;
using GARDENOR.Shared.Sync;
using GARDENOR.Sync;
using Quartz;
using Shared.Messages;
using IJobListener = Quartz.IJobListener;

namespace GARDENOR.Sync
{
    public class GTFileSyncControllerJob
    {
        public IJobDetail Job { get; private set; }

        private JobKey JobKey { get; set; }

        public ITrigger Trigger { get; private set; }

        public GTFileSyncControllerJob()
        {
            // Start messenger
            Messenger.Default.Send(new GTStartMessengerMsg());

            // set interval
            CreateInterval(GTGlobals.SystemEnv.SyncInterval);
        }

        public void Stop()
        {
            GTQuartzScheduler.GetInstance().StopJob(JobKey);
        }
        private void CreateInterval(string interval)
        {
            Trigger = CreateTriggerAndJob(interval).WithSimpleSchedule(
                s =>
                {
                    // The configured interval only goes into the job's data map; the trigger
                    // always repeats every 30 seconds.
                    s.WithIntervalInSeconds(30).RepeatForever();
                }).Build();
        }

        private TriggerBuilder CreateTriggerAndJob(string interval)
        {
            var jobUpdateDataMap = new JobDataMap { { "interval", interval } };
            JobKey = new JobKey("SyncController", "SyncController");
            Job = JobBuilder.Create<GTSyncController>().SetJobData(jobUpdateDataMap).WithIdentity(JobKey).Build();
            // Returns an unfinished builder; CreateInterval adds the schedule and builds it.
            return TriggerBuilder.Create().WithIdentity(new TriggerKey("SyncController", "SyncController"));
        }
    }
}
