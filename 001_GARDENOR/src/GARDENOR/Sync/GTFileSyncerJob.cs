/*
 * Builds one Quartz job of type GTFileSyncer and its trigger from system environment settings, and
 * exposes them through Job and Trigger. The constructor parses the interval, hour and minute with
 * defaults, then picks a schedule by SyncCronType. Each schedule method calls CreateTriggerAndJob,
 * which sets JobKey and Job and returns a named trigger builder; the method then adds its schedule
 * and stores the built Trigger. Only the first sync server's TxtPath and SyncType are used, and
 * the destination comes from env.SyncDestinationResolved. Stop later passes the same JobKey to the
 * GTQuartzScheduler instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Quartz;
using NLog;
using Quartz;
using Shared.DB.DTO;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Sync
{
    public class GTFileSyncerJob
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public IJobDetail Job { get; private set; }

        private JobKey JobKey { get; set; }

        public ITrigger Trigger { get; private set; }
        
        /// <summary>
        /// syncServer must hold at least one entry, because every branch calls First(), which
        /// throws InvalidOperationException on an empty collection. GTStartMessengerMsg is sent
        /// before any parsing, so it goes out even if building fails.
        /// </summary>
        public GTFileSyncerJob(IReadOnlyCollection<GTSyncServerDto> syncServer,GTTblSystemEnvDto env)
        {
            Messenger.Default.Send(new GTStartMessengerMsg());
            // Unparseable text falls back to 120, which CreateInterval uses as minutes: "30" gives
            // 30 and "abc" gives 120.
            var interval = int.TryParse(env.SyncInterval, out var i) ? i : 120;
            // Hour and minute default to 12 and 0, so the GivenTime and Daily schedules fire at
            // 12:00 when both settings are unreadable.
            var hour = int.TryParse(env.SyncHour, out var h) ? h : 12;
            var minute = int.TryParse(env.SyncMinute, out var m) ? m : 0;
            switch (env.SyncCronType)
            {
                case GTSyncCronType.GivenTime:
                    // A time zone is applied only when SyncTimeZone is not empty; otherwise the
                    // cron builder's default zone applies.
                    if (env.SyncTimeZone.IsEmpty())
                    {
                        CreateHourAndMinuteOnGivenDaysOfWeek(syncServer.First().TxtPath, env.SyncDestinationResolved, syncServer.First().SyncType, hour, minute, env.SyncDays);
                    }
                    else
                    {
                        CreateHourAndMinuteOnGivenDaysOfWeekWithTimeZone(syncServer.First().TxtPath, env.SyncDestinationResolved, syncServer.First().SyncType, hour, minute, env.SyncDays,
                            env.SyncTimeZone);
                    }
                    break;
                case GTSyncCronType.Interval:
                    CreateInterval(syncServer.First().TxtPath, env.SyncDestinationResolved, syncServer.First().SyncType, interval);
                    break;
                case GTSyncCronType.Cron:
                    // A bad cron expression falls back to a fixed 120-minute interval, not to the
                    // parsed SyncInterval.
                    WithCronJob(syncServer.First().TxtPath, env.SyncDestinationResolved, syncServer.First().SyncType,env.SyncCron);                    
                    break;
                case GTSyncCronType.Daily:
                    CreateDailyHourAndMinute(syncServer.First().TxtPath, env.SyncDestinationResolved, syncServer.First().SyncType, hour, minute);
                    break;
                // Any other SyncCronType value gets the same interval schedule as Interval.
                default:
                    CreateInterval(syncServer.First().TxtPath, env.SyncDestinationResolved, syncServer.First().SyncType, interval);
                    break;
            }
        }
        
        public void Stop()
        {
            GTQuartzScheduler.GetInstance().StopJob(JobKey);
        }
        
        /// <summary>
        /// Trims each comma-separated token. "0" and "1" both map to Monday, and "2" to "7" map to
        /// Tuesday through Sunday; other tokens are skipped. Duplicates are kept, so "1,0" gives
        /// Monday twice. For example, "1, 3,7" gives Monday, Wednesday and Sunday. If
        /// days.IsEmpty() is true, if no token is recognised or if an exception occurs, all seven
        /// days are returned.
        /// </summary>
        private static DayOfWeek[] ConvertToDayOfWeek(string days)
        {
            if(days.IsEmpty()) return new DayOfWeek[] {DayOfWeek.Monday,DayOfWeek.Tuesday,DayOfWeek.Wednesday,DayOfWeek.Thursday,DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday };
            try
            {
                var split = days.Split(',');
                var result = new List<DayOfWeek>();
                foreach (var s in split)
                {
                    switch (s.Trim())
                    {
                        case "0":
                        case "1":
                            result.Add(DayOfWeek.Monday);
                            break;
                        case "2":
                            result.Add(DayOfWeek.Tuesday);
                            break;
                        case "3":
                            result.Add(DayOfWeek.Wednesday);
                            break;
                        case "4":
                            result.Add(DayOfWeek.Thursday);
                            break;
                        case "5":
                            result.Add(DayOfWeek.Friday);
                            break;
                        case "6":
                            result.Add(DayOfWeek.Saturday);
                            break;
                        case "7":
                            result.Add(DayOfWeek.Sunday);
                            break;
                    }
                }

                return result.Count == 0 ? new[] {DayOfWeek.Monday,DayOfWeek.Tuesday,DayOfWeek.Wednesday,DayOfWeek.Thursday,DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday } : result.ToArray();

            }
            catch (Exception e)
            {
                Logger.Debug(e);
                return new[] {DayOfWeek.Monday,DayOfWeek.Tuesday,DayOfWeek.Wednesday,DayOfWeek.Thursday,DayOfWeek.Friday, DayOfWeek.Saturday, DayOfWeek.Sunday }; 
            }

        }

        private void CreateDailyHourAndMinute(string source,string destination, GTSyncType type,int hour, int minute)
        {
            Trigger = CreateTriggerAndJob(source, destination, type)
                .StartNow()
                .WithSchedule(CronScheduleBuilder.DailyAtHourAndMinute(hour, minute))
                .Build();
        }

        private void CreateHourAndMinuteOnGivenDaysOfWeek(string source, string destination, GTSyncType type, int hour, int minute, string days)
        {
            Trigger = CreateTriggerAndJob(source, destination, type)
                .StartNow()
                .WithSchedule(CronScheduleBuilder.AtHourAndMinuteOnGivenDaysOfWeek(hour, minute, ConvertToDayOfWeek(days)))
                .Build();
        }

        /// <summary>
        /// If the id is unknown or invalid, FindSystemTimeZoneById throws. The catch logs the
        /// exception and uses the local zone, so the trigger is still built.
        /// </summary>
        private void CreateHourAndMinuteOnGivenDaysOfWeekWithTimeZone(string source, string destination, GTSyncType type, int hour, int minute, string days,
            string timezone)
        {
            TimeZoneInfo timeZone;
            try
            {
                timeZone = TimeZoneInfo.FindSystemTimeZoneById(timezone);
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                timeZone = TimeZoneInfo.Local;
            }
            
            Trigger = CreateTriggerAndJob(source, destination, type)
                .StartNow()
                .WithSchedule(CronScheduleBuilder.AtHourAndMinuteOnGivenDaysOfWeek(hour, minute, ConvertToDayOfWeek(days)).InTimeZone(timeZone))
                .Build();
        }

        /// <summary>
        /// StartNow is not called here, so the builder's default start time applies; the trigger
        /// repeats every interval minutes with no end.
        /// </summary>
        private void CreateInterval(string source, string destination, GTSyncType type, int interval)
        {
            Trigger = CreateTriggerAndJob(source, destination, type)
                .WithSimpleSchedule(s =>
                    s.WithIntervalInMinutes(interval).RepeatForever())
                .Build();
        }

        /// <summary>
        /// Sets JobKey and Job as side effects and returns an unfinished builder, which callers
        /// must schedule and Build. The job and the trigger share one name from GTJobNameGenerator
        /// in the group FileSyncer. Source feeds only that name, while the job data carries
        /// destination and type.
        /// </summary>
        private TriggerBuilder CreateTriggerAndJob(string source,string destination, GTSyncType type)
        {
            JobKey= new JobKey(GTJobNameGenerator.GetFileSyncerJobName(source,destination), "FileSyncer");
            var jobData = new JobDataMap
            {
                { "destination", destination },
                { "type", type }
            };
            Job=JobBuilder.Create<GTFileSyncer>()
                .SetJobData(jobData)
                .WithIdentity(JobKey)
                .Build();
            return TriggerBuilder.Create().WithIdentity(new TriggerKey(GTJobNameGenerator.GetFileSyncerJobName(source,destination), "FileSyncer"));
        }

        /// <summary>
        /// If the expression can't be parsed, Job and JobKey are already set when the exception is
        /// caught. CreateInterval then rebuilds both with the same key.
        /// </summary>
        private void WithCronJob(string source, string destination, GTSyncType type, string cron)
        {
            try
            {
                Trigger = CreateTriggerAndJob(source, destination, type)
                    .StartNow()
                    .WithCronSchedule(cron)
                    .Build();
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                CreateInterval(source,destination,type,120);
            }
        }
    }
}
