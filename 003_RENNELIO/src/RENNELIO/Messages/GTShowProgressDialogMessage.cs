/*
 * Describes a show or hide request for the progress dialog named by Id. Every constructor ends in
 * the (id, show) one, which sets Progress to -1. The detail-taking overloads pass true, so only
 * (id, show) can request hiding. Title is set only by the four-argument overload.
 */
using System;
using System.Threading.Tasks;

namespace RENNELIO.Messages {
    internal class GTShowProgressDialogMessage {

        private readonly Action _callback;

        public GTShowProgressDialogMessage(RENNELIO.Const.GTShowMessageConst id, string title, string detail,
            Action callback = null) : this(id, detail) {
            Title = title;
            _callback = callback;
        }

        public GTShowProgressDialogMessage(RENNELIO.Const.GTShowMessageConst id, bool show) {
            // -1 marks unknown progress; only the (id, detail, progress) overload replaces it.
            Progress = -1;
            Id = id;
            Show = show;
        }

        public GTShowProgressDialogMessage(RENNELIO.Const.GTShowMessageConst id, string detail, Action callback = null) : this(id, true) {
            Detail = detail;
            _callback = callback;
        }

        public GTShowProgressDialogMessage(RENNELIO.Const.GTShowMessageConst id, string detail, double progress) : this(id, detail) {
            Progress = progress;
        }

        public string Detail { get; }
        public double Progress { get; }
        public RENNELIO.Const.GTShowMessageConst Id { get; }
        public bool Show { get; }
        public string Title { get; }

        public void DoCallback() {
            // Runs the callback on a thread-pool task, so the caller does not wait and the
            // callback runs off the UI thread.
            Task.Run(() => { _callback?.Invoke(); });
        }
    }
}
