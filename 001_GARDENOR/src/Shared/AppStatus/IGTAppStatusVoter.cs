/*
 * Voter contract: given a state to add or remove and the current GTAppStatus, it fills the to-add
 * and to-remove lists and returns a bool.
 */
using System.Collections.Generic;

namespace Shared.AppStatus {
    internal interface IGTAppStatusVoter {

        bool VoteAdd(GTAppStates newState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved);

        bool VoteRemove(GTAppStates removeState, GTAppStatus currentStates, List<GTAppStates> toBeAdded, List<GTAppStates> toBeRemoved);

    }
}
