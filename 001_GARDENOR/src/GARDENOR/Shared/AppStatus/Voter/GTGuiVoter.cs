/*
 * Applies the rules for app states tagged with the Gui voter attribute. Gui and NoGui swap: adding
 * Gui queues NoGui for removal, and removing NoGui queues Gui for adding. Every other change in
 * this group is refused, either because Gui is already set or because it is a removal.
 */
using Shared.AppStatus;
using GARDENOR.Shared.AppStatus.Voter;
using Shared.Enums;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARDENOR.Shared.AppStatus.Voter
{
    public class GTGuiVoter : IGTAppStatusVoter
    {
        public bool VoteAdd(GTAppStates newState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            // States from other voter groups are never blocked here.
            if (!MustBeVoted(newState))
            { return true; }

            if (newState == GTAppStates.Gui)
            {
                toBeRemoved.Add(GTAppStates.NoGui);
            }
            else
            {
                if (currentStates.Contains(GTAppStates.Gui))
                {
                    return false;
                }
            }
            return true;
        }

        public bool VoteRemove(GTAppStates removeState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            if (!MustBeVoted(removeState))
            { return true; }

            if (removeState == GTAppStates.NoGui)
            {
                toBeAdded.Add(GTAppStates.Gui);
            }
            else
            {
                // Removing Gui itself, or any Gui-tagged state other than NoGui, is refused.
                return false;
            }
            return true;
        }

        private static bool MustBeVoted(GTAppStates state)
        {
            return state.GetAppStatusVoterAttribute() == "Gui";
        }   
    }
}
