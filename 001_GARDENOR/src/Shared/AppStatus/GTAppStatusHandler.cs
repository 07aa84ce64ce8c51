/*
 * Keeps the application's current set of states and changes it only when every registered voter
 * agrees. Add and remove requests arrive as messenger messages. Each request is offered to all
 * voters, which may also queue extra states to add or drop. If all of them accept, the removals
 * are applied before the additions. The request's own Execute callback is then told whether the
 * change went through.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight.Messaging;
using Shared.Messages;
using Shared.Util;

namespace Shared.AppStatus
{
    public class GTAppStatusHandler
    {
        /// <summary>
        /// The single state set that every query, vote and change works on.
        /// </summary>
        private readonly GTAppStatus _appStati;
        /// <summary>
        /// Voters are collected once, in the constructor; with none found, every request succeeds.
        /// </summary>
        private readonly List<IGTAppStatusVoter> _decider;

        public GTAppStatusHandler()
        {
            _appStati = new GTAppStatus();
            // Registering with the default messenger makes this instance receive every add and
            // remove request sent anywhere in the app.
            Messenger.Default.Register<GTAddAppStatus>(this, AddAppStatus);
            Messenger.Default.Register<GTRemoveAppStatus>(this, RemoveAppStatus);
            _decider = GTClassUtil.GetInstancesForType<IGTAppStatusVoter>(typeof(IGTAppStatusVoter));
        }

        public bool IsTesting { get; set; }

        public bool Contains(GTAppStates status)
        {
            return _appStati.Contains(status);
        }

        public GTAppStatus GetAppStati()
        {
            return _appStati;
        }

        public void RemoveBorrow()
        {
            _appStati.Remove(GTAppStates.Borrow);
        }

        public void ThrowAppStatusChanged()
        {
            _appStati.ThrowAppStatusChanged();
        }

        private void AddAppStatus(GTAddAppStatus obj)
        {
            bool success = true;
            List<GTAppStates> toBeAdded = new List<GTAppStates>();
            List<GTAppStates> toBeRemoved = new List<GTAppStates>();
            foreach (IGTAppStatusVoter voter in _decider)
            {
                // `&=` does not short-circuit, so every voter is asked and can fill the lists even
                // after an earlier one has refused.
                success &= voter.VoteAdd(obj.NewState, _appStati, toBeAdded, toBeRemoved);
            }

            if (success)
            {
                toBeAdded.Add(obj.NewState);
                // Removals run first, so a state that is in both lists ends up present.
                DoRemove(toBeRemoved);
                DoAdd(toBeAdded);
            }

            // Runs on failure too, with false, so the sender always learns the outcome.
            obj.Execute(success);
        }

        private void DoAdd(IEnumerable<GTAppStates> toBeAdded)
        {
            foreach (GTAppStates stat in toBeAdded)
            {
                _appStati.Add(stat);
            }
        }

        private void DoRemove(IEnumerable<GTAppStates> toBeRemoved)
        {
            foreach (GTAppStates stat in toBeRemoved)
            {
                _appStati.Remove(stat);
            }
        }

        private void RemoveAppStatus(GTRemoveAppStatus obj)
        {
            bool success = true;
            List<GTAppStates> toBeAdded = new List<GTAppStates>();
            List<GTAppStates> toBeRemoved = new List<GTAppStates>();
            foreach (IGTAppStatusVoter voter in _decider)
            {
                success &= voter.VoteRemove(obj.RemoveState, _appStati, toBeAdded, toBeRemoved);
            }

            if (success)
            {
                // The requested state is removed with the voters' removals, but the additions
                // follow, so a voter that queued the same state puts it back.
                toBeRemoved.Add(obj.RemoveState);
                DoRemove(toBeRemoved);
                DoAdd(toBeAdded);
            }

            obj.Execute(success);
        }
    }
}
