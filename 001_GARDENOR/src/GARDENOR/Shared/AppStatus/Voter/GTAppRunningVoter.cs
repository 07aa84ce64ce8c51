/*
 * Ties the sync alert to a running xtop process while SyncMode or Worker is set. Outside those
 * states, or for any state other than XtopFound, both methods do nothing. Both always return true,
 * so this voter never blocks a change and only adds follow-up states.
 */
using System.Collections.Generic;
using System.Linq;
using Shared.AppStatus;

namespace GARDENOR.Shared.AppStatus.Voter
{
    public class GTAppRunningVoter : IGTAppStatusVoter
    {
        public bool VoteAdd(GTAppStates newState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            if (!currentStates.Contains(GTAppStates.SyncMode) && !currentStates.Contains(GTAppStates.Worker))
                return true;
            if (newState != GTAppStates.XtopFound)
                return true;
           
            // SyncEnabled is dropped even when sync is disabled or paused, but the alert is raised
            // only when neither holds.
            if (!currentStates.Contains(GTAppStates.SyncDisabled) && !currentStates.Contains(GTAppStates.SyncPaused))
                toBeAdded.Add(GTAppStates.Syncalert);
            toBeRemoved.Add(GTAppStates.SyncEnabled);

            return true;
        }

        public bool VoteRemove(GTAppStates removeState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            if (!currentStates.Contains(GTAppStates.SyncMode) && !currentStates.Contains(GTAppStates.Worker))
                return true;
            if (currentStates.Contains(GTAppStates.SyncDisabled) && removeState == GTAppStates.XtopFound)
                return true;
            if (removeState != GTAppStates.XtopFound || currentStates.Contains(GTAppStates.SyncPaused))
                return true;

            toBeRemoved.Add(GTAppStates.Syncalert);
            toBeAdded.Add(GTAppStates.SyncEnabled);

            return true;
        }
    }
}
