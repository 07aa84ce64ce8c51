/*
 * Holds the process's one Quartz scheduler, which is created with binary job data serialization
 * and started asynchronously when the singleton is built. StartJobAsync waits for that start
 * before scheduling, while the other methods use the scheduler field directly. The instance also
 * listens for the pre-shutdown message, to queue a scheduler shutdown, and for the forced
 * synchronization message, to fire every scheduled job at once.
 */
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;

using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Sync;
using Shared.Messages;

namespace GARDENOR.Shared.Quartz
{
    public class GTQuartzScheduler
    {
        /// <summary>
        /// Created on first use of the class; the constructor is private, so GetInstance is the
        /// only way in.
        /// </summary>
        private static readonly GTQuartzScheduler Instance = new();
        private IScheduler _scheduler;
        private readonly Task _startTask;

        public GARDENOR.Sync.GTFileSyncControllerJob SyncController { get; set; }

        GTQuartzScheduler()
        {
            // Not awaited here; StartJobAsync waits for it, other calls can still find _scheduler
            // null right after construction.
            _startTask = StartSchedulerAsync();

            Messenger.Default.Register<GTPreShutdownMessage>(this, StopAllJobs);
            Messenger.Default.Register<GTForceSynchronizationMessage>(this, ForceStartJobs);
        }

        /// <summary>
        /// Walks every job group and fires each job in it immediately, on top of its normal
        /// schedule.
        /// </summary>
        public async Task ForceStartJobsAsync()
        {
            var jobGroups = await _scheduler.GetJobGroupNames().ConfigureAwait(false);
            foreach (var matcher in jobGroups.Select(GroupMatcher<JobKey>.GroupContains))
            {
                var keys = await _scheduler.GetJobKeys(matcher).ConfigureAwait(false);
                foreach (var key in keys)
                {
                    await _scheduler.TriggerJob(key).ConfigureAwait(false);
                }
            }
            await Task.Delay(1).ConfigureAwait(false);
        }

        public static GTQuartzScheduler GetInstance()
        {
            return Instance;
        }

        public async Task StartJobAsync(IJobDetail job, ITrigger trigger, bool triggerJob)
        {
            // Every failure is swallowed, including a failed start or a rejected schedule, so the
            // caller never learns that the job was not added.
            try
            {
                // Waiting here keeps scheduling from racing the scheduler start.
                await _startTask.ConfigureAwait(true);
                await _scheduler.ScheduleJob(job, trigger).ConfigureAwait(true);
                if (triggerJob)
                    await TriggerJobAsync(job.Key.Name, job.Key.Group).ConfigureAwait(true);
            }
            catch
            {
                // Actually may occur due to error on startup
            }
        }

        public void StopJob(JobKey jobKey)
        {
            // The returned task is not awaited, so the deletion may still be running when this
            // method returns.
            _scheduler.DeleteJob(jobKey);
        }

        internal Task PauseJobAsync(string jobName, string jobGroup)
        {
            return _scheduler.PauseJob(new JobKey(jobName, jobGroup));
        }

        internal async Task TriggerJobGroupAsync(string jobGroup, Action callback = null)
        {
            var keys = await _scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupContains(jobGroup)).ConfigureAwait(true);
            foreach (var key in keys)
            {
                await _scheduler.TriggerJob(key).ConfigureAwait(true);
            }

            // Runs once after all jobs have been fired, which does not mean they have finished.
            callback?.Invoke();
        }

        private void ForceStartJobs(GTForceSynchronizationMessage obj)
        {
            ForceStartJobsAsync().ConfigureAwait(false);
        }

        private async Task StartSchedulerAsync()
        {
            try
            {
                var props = new NameValueCollection { { "quartz.serializer.type", "binary" } };
                var factory = new StdSchedulerFactory(props);

                // Only a SchedulerException is caught and printed to standard error; any other
                // failure faults the start task, and StartJobAsync then swallows it.
                _scheduler = await factory.GetScheduler().ConfigureAwait(true);
                await _scheduler.Start().ConfigureAwait(true);
            }
            catch (SchedulerException se)
            {
                await Console.Error.WriteLineAsync(se.ToString()).ConfigureAwait(true);
            }
        }

        private void StopAllJobs(GTPreShutdownMessage obj)
        {
            // The shutdown is not run now but added to the pre-shutdown message's actions. Passing
            // false means running jobs are not waited for, and errors are ignored.
            obj.AddAction(() =>
            {
                try
                {
                    _scheduler.Shutdown(false);
                }
                catch { }
            });
        }

        private async Task TriggerJobAsync(string jobName, string jobGroup, Action callback = null)
        {
            await _scheduler.TriggerJob(new JobKey(jobName, jobGroup)).ConfigureAwait(true);
            callback?.Invoke();
        }

    }

}
