/*
 * Guards the sync-related app states. Each vote either refuses a change by returning false, or
 * accepts it and queues follow-up changes in the toBeAdded and toBeRemoved lists. Adding first
 * passes fixed early exits, then CheckSyncState, which keeps enabled, disabled, alert and paused
 * mutually exclusive, and then CheckSyncRunningFlags, which ties SyncRunning to the four running
 * flags. Removing mirrors this, and CheckRemoveOtherState drops SyncRunning only when its last
 * flag goes away. Apart from a few states, every change needs SyncMode or Worker to be present.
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
    internal class GTSyncVoter : IGTAppStatusVoter
    {
        public bool VoteAdd(GTAppStates newState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {
            if (!MustBeVoted(newState))
            { return true; }

            // These two states pass before the SyncMode/Worker check, so they are accepted in any
            // run mode.
            if (newState == GTAppStates.SyncAlertServerUpdate || newState == GTAppStates.ManualSync)
            {
                return true;
            }

            // Without SyncMode or Worker, every other sync state is refused.
            if (!currentStates.Contains(GTAppStates.SyncMode)
                && !currentStates.Contains(GTAppStates.Worker))
            {
                return false;
            }

            // SyncEnabled is refused while SyncAlertServerUpdate is active; it is set again when
            // that state is removed.
            if (currentStates.Contains(GTAppStates.SyncAlertServerUpdate) && newState == GTAppStates.SyncEnabled) return false;

            // Entering UnderConstruction pauses sync. It is refused while a sync is running;
            // otherwise it clears the alert, disabled, enabled and manual states and queues
            // SyncPaused.
            if (newState == GTAppStates.UnderConstruction)
            {
                if (currentStates.Contains(GTAppStates.SyncRunning))
                    return false;

                toBeRemoved.Add(GTAppStates.Syncalert);
                toBeRemoved.Add(GTAppStates.SyncDisabled);
                toBeRemoved.Add(GTAppStates.SyncEnabled);
                toBeRemoved.Add(GTAppStates.ManualSync);
                toBeAdded.Add(GTAppStates.SyncPaused);
                return true;
            }

            // The && short-circuits, so when CheckSyncState refuses, CheckSyncRunningFlags never
            // queues SyncRunning. CheckSyncState itself returns false before it queues anything.
            return CheckSyncState(newState, currentStates, toBeRemoved) && CheckSyncRunningFlags(newState, toBeAdded, toBeRemoved);
        }

        public bool VoteRemove(GTAppStates removeState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved)
        {

            if (!MustBeVoted(removeState))
            { return true; }

            // Leaving UnderConstruction is accepted in any run mode and undoes the pause by
            // swapping SyncPaused for SyncEnabled.
            if (removeState == GTAppStates.UnderConstruction)
            {
                toBeRemoved.Add(GTAppStates.SyncPaused);
                toBeAdded.Add(GTAppStates.SyncEnabled);
                return true;
            }

            if (!currentStates.Contains(GTAppStates.SyncMode)
                && !currentStates.Contains(GTAppStates.Worker))
            {
                return false;
            }

            return CheckRemoveOtherState(removeState, currentStates, toBeRemoved, toBeAdded);
        }

        /// <summary>
        /// This always accepts and only decides whether SyncRunning must go as well. currentStates
        /// still holds the state being removed, so each case checks the other three flags. For
        /// example, with DbIsSyncing and CreoSyncRunning both set, removing DbIsSyncing keeps
        /// SyncRunning, and removing CreoSyncRunning afterwards queues SyncRunning for removal.
        /// </summary>
        private static bool CheckRemoveOtherState(GTAppStates removeState, GTAppStatus currentStates, ICollection<GTAppStates> toBeRemoved, ICollection<GTAppStates> toBeAdded)
        {
            switch (removeState)
            {
                case GTAppStates.SyncAlertServerUpdate:
                    toBeAdded.Add(GTAppStates.SyncEnabled);
                    break;

                case GTAppStates.DbIsSyncing:
                    if (!currentStates.ContainsOne(GTAppStates.CreoSyncRunning, GTAppStates.SystemSyncRunning, GTAppStates.IgnoreSnycFlags))
                    {
                        toBeRemoved.Add(GTAppStates.SyncRunning);
                    }
                    break;

                case GTAppStates.CreoSyncRunning: 
                    if (!currentStates.ContainsOne(GTAppStates.DbIsSyncing, GTAppStates.SystemSyncRunning, GTAppStates.IgnoreSnycFlags))
                    {
                        toBeRemoved.Add(GTAppStates.SyncRunning);
                    }
                    break;

                case GTAppStates.SystemSyncRunning:
                    if (!currentStates.ContainsOne(GTAppStates.DbIsSyncing, GTAppStates.CreoSyncRunning, GTAppStates.IgnoreSnycFlags))
                    {
                        toBeRemoved.Add(GTAppStates.SyncRunning);
                    }
                    break;

                case GTAppStates.IgnoreSnycFlags:
                    if (!currentStates.ContainsOne(GTAppStates.DbIsSyncing, GTAppStates.CreoSyncRunning, GTAppStates.SystemSyncRunning))
                    {
                        toBeRemoved.Add(GTAppStates.SyncRunning);
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// InitSync is accepted with no side effects. Any of the four running flags queues
        /// SyncRunning and drops InitSync. Every other state passes unchanged.
        /// </summary>
        private static bool CheckSyncRunningFlags(GTAppStates newState, ICollection<GTAppStates> toBeAdded,
            ICollection<GTAppStates> toBeRemoved)
        {
            switch (newState)
            {
                case GTAppStates.InitSync:
                    return true;

                case GTAppStates.DbIsSyncing:
                case GTAppStates.CreoSyncRunning:
                case GTAppStates.SystemSyncRunning:
                case GTAppStates.IgnoreSnycFlags:
                    toBeAdded.Add(GTAppStates.SyncRunning);
                    toBeRemoved.Add(GTAppStates.InitSync);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Each case checks its blockers before queueing any removals, so a refused state leaves
        /// toBeRemoved untouched. For example, adding SyncEnabled while Syncalert is set returns
        /// false; with no blockers it queues SyncDisabled for removal.
        /// </summary>
        private static bool CheckSyncState(GTAppStates newState, GTAppStatus currentStates,
            ICollection<GTAppStates> toBeRemoved)
        {
            switch (newState)
            {
                // SyncDisabled overrides the alert, server-update alert, enabled and manual sync
                // states, but it cannot replace a pause.
                case GTAppStates.SyncDisabled:
                    if (currentStates.Contains(GTAppStates.SyncPaused)) return false;
                    toBeRemoved.Add(GTAppStates.Syncalert);
                    toBeRemoved.Add(GTAppStates.SyncAlertServerUpdate);
                    toBeRemoved.Add(GTAppStates.SyncEnabled);
                    toBeRemoved.Add(GTAppStates.ManualSync);
                    break;

                case GTAppStates.Syncalert:
                    if (currentStates.Contains(GTAppStates.SyncPaused) || currentStates.Contains(GTAppStates.SyncDisabled)) return false;
                    toBeRemoved.Add(GTAppStates.SyncEnabled);
                    toBeRemoved.Add(GTAppStates.ManualSync);
                    break;

                case GTAppStates.SyncEnabled:
                    if (currentStates.Contains(GTAppStates.SyncPaused) ||
                        currentStates.Contains(GTAppStates.SyncAlertServerUpdate) ||
                        currentStates.Contains(GTAppStates.Syncalert)) return false;
                    toBeRemoved.Add(GTAppStates.SyncDisabled);
                    break;

                // A running sync cannot coexist with SyncDisabled, so SyncDisabled is dropped
                // without any check.
                case GTAppStates.SyncRunning:
                    toBeRemoved.Add(GTAppStates.SyncDisabled);
                    break;
            }
            return true;
        }

        private static bool MustBeVoted(GTAppStates state)
        {
            return state.GetAppStatusVoterAttribute() == "SyncStates";
        }
    }
}
