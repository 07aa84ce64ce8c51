/*
 * Message types passed through the MvvmLight messenger between windows, view models and the
 * application. Most are carriers whose values are set in their constructors; GTShowFlyout and
 * GTShowProgressDialogMessage have several constructors that chain or leave fields at defaults,
 * and GTPreShutdownMessage acts on the status bar view model as soon as it is constructed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using RENNELIO.Const;
using RENNELIO.Messages;
using RENNELIO.ViewModel;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.Messages
{
    /// <summary>
    /// Carries no data; receivers only react to its arrival.
    /// </summary>
    internal class GTLangChangedMessage
    {
        public GTLangChangedMessage()
        {
            
        }
    }

    internal class GTPreShutdownMessage
    {
        public GTPreShutdownMessage()
        {
            // Constructing the message resolves the status bar view model from the service
            // locator, so the locator must be set up before shutdown.
            GTStatusBarViewModel statusBarViewModel = ServiceLocator.Current.GetInstance<GTStatusBarViewModel>();
            statusBarViewModel.InfoMessage = "Test!";
        }
    }

    internal class GTShutdownMessage
    {
        public GTShutdownMessage() { }
    }

    internal class GTAskUserMessage
    {
        public MessageDialogStyle ButtonStyle { get; }
        public Action<MessageDialogResult> Callback { get; }
        public MetroDialogSettings DialogSettings { get; }
        public string Message { get; }
        public string Title { get; }

        public GTAskUserMessage(string title,
            string message,
            MessageDialogStyle buttonStyle,
            Action<MessageDialogResult> callback = null,
            MetroDialogSettings dialogSettings = null)
        {
            Title = title;
            Message = message;
            ButtonStyle = buttonStyle;
            Callback = callback;
            DialogSettings = dialogSettings;
        }
    }

    internal class GTProgressMessage
    {
        public int Progress { get; }

        public GTProgressMessage(int progress)
        {
            Progress = progress;
        }
    }

    internal class GTShowFlyout
    {
        public enum GTFlyoutPosition
        {
            Top,
            Left,
            Right,
            Bottom
        }

        /// <summary>
        /// Unlike the other properties it has a setter, so it can be changed after construction.
        /// </summary>
        public Action<GTShowFlyout> Callback { get; set; }

        public UserControl Content { get; }
        public GTFlyoutPosition Position { get; }
        public bool Show { get; }

        public bool CloseOnClick { get; }

        public GTShowFlyout(GTFlyoutPosition position, bool show, UserControl content = null, Action<GTShowFlyout> callback = null, bool closeOnClick = true)
        {
            Position = position;
            Show = show;
            Content = content;
            Callback = callback;
            CloseOnClick = closeOnClick;
        }

        /// <summary>
        /// Leaves Position at Top, Show and CloseOnClick false and Content null; MainWindow then
        /// only stores the callback for the next flyout close.
        /// </summary>
        public GTShowFlyout(Action<GTShowFlyout> callback)
        {
            Callback = callback;
        }
    }

    internal class GTShowProgressDialogMessage
    {
        private readonly Action _callback;

        public string Detail { get; }

        public double Progress { get; }

        public GTShowMessageConst Id { get; }

        public bool Show { get; }

        public string Title { get; }

        /// <summary>
        /// Chains through the detail constructor, which sets Show true and Progress to -1 and
        /// clears the callback, then sets Title and the callback here.
        /// </summary>
        public GTShowProgressDialogMessage(GTShowMessageConst id, string title, string detail, Action callback = null)
            : this(id, detail, null)
        {
            Title = title;
            _callback = callback;
        }

        public GTShowProgressDialogMessage(GTShowMessageConst id, bool show)
        {
            // Progress stays -1 unless the progress constructor overwrites it.
            Progress = -1;
            Id = id;
            Show = show;
        }

        public GTShowProgressDialogMessage(GTShowMessageConst id, string detail, Action callback = null)
            : this(id, true)
        {
            Detail = detail;
            _callback = callback;
        }

        public GTShowProgressDialogMessage(GTShowMessageConst id, string detail, double progress) : this(id, detail,
            null)
        {
            Progress = progress;
        }

        public void DoCallback()
        {
            // The callback runs on a thread-pool thread, not on the caller's thread; a null
            // callback does nothing.
            Task.Run(() => { _callback?.Invoke(); });
        }
    }
}
