/*
 * Lets a run-mode state be chosen only once. Adding one is refused as soon as Local, Worker,
 * Network or SyncMode is present, and choosing SyncMode also queues SyncEnabled. No RunMode-tagged
 * state can be removed.
 */
using Shared.AppStatus;
using GARDENOR.Shared.AppStatus.Voter;
using Shared.Enums;
using Shared.Extensions;
using System.Collections.Generic;

namespace GARDENOR.Shared.AppStatus.Voter
{
    public class GTRunModeVoter : IGTAppStatusVoter
    {
        public bool VoteAdd(GTAppStates newState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            if (!MustBeVoted(newState))
            { return true; }

            if (currentStates.ContainsOne(GTAppStates.Local, GTAppStates.Worker, GTAppStates.Network, GTAppStates.SyncMode))
            {
                return false;
            }

            if (newState == GTAppStates.SyncMode)
            {
                toBeAdded.Add(GTAppStates.SyncEnabled);
            }
            return true;
        }

        public bool VoteRemove(GTAppStates removeState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            // This is true for states outside the RunMode group and false for every RunMode state,
            // so a run mode stays fixed once it is set.
            return !MustBeVoted(removeState);
        }

        private static bool MustBeVoted(GTAppStates state)
        {
            return state.GetAppStatusVoterAttribute() == "RunMode";
        }   
    }
}
