/*
 * Decides whether a change to the application's state set may go ahead for states whose voter
 * attribute is "AppMode", and fills the caller's lists with states to add or remove along with it.
 * VoteAdd rejects Starter, and rejects Disable while Starter or Admin is set. It also rejects the
 * remaining mode changes while Borrow is set, and accepts Hotline and Admin with a side effect.
 * Education, FullVersion, FailSafe and Borrow exclude one another, so accepting one queues the
 * others for removal. VoteRemove lets AppMode states go only if they are among five
 * always-removable ones.
 */
using Shared.AppStatus;
using System.Collections.Generic;
using Shared;
using Shared.Enums;
using Shared.Messages;

namespace GARDENOR.Shared.AppStatus.Voter
{
    public class GTAppModeVoter : IGTAppStatusVoter
    {
        public bool VoteAdd(GTAppStates newState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            // States outside the AppMode group, and Debug, Init and CreoDebug, pass with no
            // further checks and no side effects.
            if (!MustBeVoted(newState) || newState is GTAppStates.Debug or GTAppStates.Init || newState is GTAppStates.CreoDebug) // Interlock
                return true;

            switch (newState)
            {
                case GTAppStates.Starter: 
                // Starter has no guard of its own, so every Starter that reaches this switch is
                // rejected; Disable is rejected only while Starter or Admin is already present.
                case GTAppStates.Disable when currentStates.Contains(GTAppStates.Starter) || currentStates.Contains(GTAppStates.Admin): 
                    return false;
                case GTAppStates.Hotline:
                    // Sets the global hotline flag as part of the vote; this method never clears
                    // it.
                    GTAbstractGlobals.IsHotlineMode = true;
                    return true;
                case GTAppStates.Admin:
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GTAdminModeMessage(true));
                    return true;
            }

            // While Borrow is current, every mode state not handled above is refused, including a
            // second Borrow.
            if (currentStates.Contains(GTAppStates.Borrow))
                return false;

            switch (newState)
            {
              
                case GTAppStates.Education:
                case GTAppStates.FullVersion:
                case GTAppStates.FailSafe:
                case GTAppStates.Borrow:
                  
                    break;
                default:
                    return true;
            }

            switch (newState)
            {
                case GTAppStates.Borrow:
                    {
                        toBeRemoved.Add(GTAppStates.FullVersion);
                        toBeRemoved.Add(GTAppStates.FailSafe);
                        toBeRemoved.Add(GTAppStates.Education);
                    }
                    break;
                case GTAppStates.Education:
                    {
                        toBeRemoved.Add(GTAppStates.FullVersion);
                        toBeRemoved.Add(GTAppStates.FailSafe);
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GTFailSafeStartsLeftMessage(-1));
                    }
                    break;
                case GTAppStates.FullVersion:
                    {
                        toBeRemoved.Add(GTAppStates.Education);
                        toBeRemoved.Add(GTAppStates.FailSafe);
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new GTFailSafeStartsLeftMessage(-1));
                    }
                    break;
                case GTAppStates.FailSafe:
                    {
                        toBeRemoved.Add(GTAppStates.Education);
                        toBeRemoved.Add(GTAppStates.FullVersion);
                    }
                    break;
            }
            return true;
        }

        public bool VoteRemove(GTAppStates removeState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            switch (removeState)
            {
                case GTAppStates.LicTimeout:
                case GTAppStates.CreoDebug:
                case GTAppStates.Hotline:
                case GTAppStates.ChangeUnit:
                case GTAppStates.Validation:
                    return true;
            }
            return !MustBeVoted(removeState);
        }

        private static bool MustBeVoted(GTAppStates state)
        {
            return state.GetAppStatusVoterAttribute() == "AppMode";
        }
    }
}
