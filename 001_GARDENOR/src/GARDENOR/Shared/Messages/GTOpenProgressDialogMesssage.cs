/*
 * Messages that open, update and close a progress dialog identified by a GTShowMessageConst, each
 * able to carry an optional callback. DoCallback queues the callback on a thread-pool task and
 * returns without waiting, so the callback runs off the caller's thread and the caller does not
 * see its exceptions.
 */
using System;
using System.Threading.Tasks;
using Shared.Const;

namespace GARDENOR.Shared.Messages
{
    public class GTOpenProgressDialogMessage
    {
        private readonly Action _callback;

        public string Detail { get; }

        public GTShowMessageConst Id { get; }

        public string Title { get; }

        public GTOpenProgressDialogMessage(GTShowMessageConst id, string title, Action callback = null)
        {
            Title = title;
            _callback = callback;
            Id = id;
        }

        /// <summary>
        /// Chains to the shorter constructor, so Detail is the only extra value set here.
        /// </summary>
        public GTOpenProgressDialogMessage(GTShowMessageConst id, string title, string detail, Action callback = null) :
            this(id, title, callback)
        {
            Detail = detail;
        }

        public void DoCallback()
        {
            // With a null callback, the queued task ends at once.
            Task.Run(() => { _callback?.Invoke(); });
        }
    }

    public class GTCloseProgressDialogMessage
    {
        private readonly Action _callback;

        public GTShowMessageConst Id { get; }

        /// <summary>
        /// The only settable member of these messages. Nothing in this class reads it.
        /// </summary>
        public bool IsDone { get; set; }

        public GTCloseProgressDialogMessage(GTShowMessageConst id, Action callback = null)
        {
            Id = id;
            _callback = callback;
        }

        public void DoCallback()
        {
            Task.Run(() => { _callback?.Invoke(); });
        }
    }

    public class GTShowProgressDialogMessage
    {
        private readonly Action _callback;

        public string Detail { get; }

        public GTShowMessageConst Id { get; }

        public double Progress { get; }

        public GTShowProgressDialogMessage(GTShowMessageConst id, string detail, Action callback = null)
        {
            Detail = detail;
            _callback = callback;
            Id = id;
        }

        /// <summary>
        /// Chains without a callback, so DoCallback on a message built this way does nothing. The
        /// other constructor leaves Progress at 0.
        /// </summary>
        public GTShowProgressDialogMessage(GTShowMessageConst id, string detail, double progress) : this(id, detail)
        {
            Progress = progress;
        }

        public void DoCallback()
        {
            Task.Run(() => { _callback?.Invoke(); });
        }
    }
}
