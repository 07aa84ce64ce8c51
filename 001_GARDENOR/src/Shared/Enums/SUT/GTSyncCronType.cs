/*
 * Schedule kinds for syncing. Inherit is declared first but has the value 4, so
 * default(GTSyncCronType) is Interval, not Inherit.
 */
using Shared.Enums.Attributes;

namespace Shared.Enums.SUT {
    public enum GTSyncCronType {
        
        [GTDisplayName("")]
        Inherit=4,

        [GTDisplayName("Interval")]
        Interval=0,

        [GTDisplayName("Daily")]
        Daily=1,

        [GTDisplayName("GivenTime")]
        GivenTime=2,

        [GTDisplayName("Cron")]
        Cron=3


    }
}
