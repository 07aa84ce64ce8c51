/*
 * Quartz job that restarts synchronization when the last recorded sync is older than the
 * configured interval. It acts only while the app is in sync mode and sync is neither disabled nor
 * running, and the attribute keeps runs of this job from overlapping.
 */
using System;
using System.Threading.Tasks;
using Quartz;
using Shared;
using Shared.AppStatus;
using Shared.Sync;
using GARDENOR.Shared.Sync.Impl;
using Shared.Extensions;

namespace GARDENOR.Shared.Sync
{
    [DisallowConcurrentExecution]
    public class GTSyncController : IJob
    {
        public async Task Execute(IJobExecutionContext context)
        {
            var interval = 15;
            try
            {
                // A missing or non-numeric "interval" entry leaves the 15-minute default, because
                // any failure here is ignored.
                interval = int.Parse(context.JobDetail.JobDataMap.Get("interval").ToString());
            }
            catch
            {
            }

            var config = GTGlobals.GardenorConfig.GetLastSync()?.Value;
            if(!config.IsEmpty())
            {
                var now = DateTime.Now;
                var minutes = (int) (now - DateTime.Parse(config)).TotalMinutes;
                // The comparison is strictly greater: with a last sync at 10:00, a run at 10:15
                // does nothing and a run at 10:16 restarts.
                if(minutes > interval)
                    if (GTGlobals.AppStatus.Contains(GTAppStates.SyncMode)
                    && !GTGlobals.AppStatus.Contains(GTAppStates.SyncDisabled)
                    && !GTGlobals.AppStatus.Contains(GTAppStates.SyncRunning))
                    {
                        GTGlobals.StopSynchronization();
                        GTGlobals.StartSynchronization();
                    }
            }
            await Task.Delay(1).ConfigureAwait(true);
        }
    }
}
