/*
 * Base view model for the main window that serves two kinds of messenger requests: message dialogs
 * that ask the user something, and progress dialogs, both shown through the injected dialog
 * coordinator. Progress messages carry an id, and only one id at a time owns the progress dialog.
 * Messages from other ids are queued per id until the owner sends a close message; a waiting id's
 * messages are then replayed. Handlers start async work without awaiting it and resume on the
 * captured context. It also fills the theme and language lookup tables and finds menu entries by
 * navigation Uri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GT_Material_Browser.ViewModel.Base;
using RENNELIO.Const;
using RENNELIO.Messages;
using RENNELIO.Themes;
using MahApps.Metro.Controls.Dialogs;

namespace RENNELIO.ViewModel
{
    /// <summary>
    ///     GTAbstractMainViewModel
    /// </summary>
    public abstract class GTAbstractMainViewModel : GTMenuViewModelBase
    {
        /// <summary>
        /// Shows both message and progress dialogs with this view model as their context; supplied
        /// by the derived class.
        /// </summary>
        private readonly IDialogCoordinator _dialogCoordinator;
        /// <summary>
        /// Holds messages from ids that arrive while another id owns the progress dialog, kept in
        /// arrival order per id. An id gets a queue only when one of its open messages is first
        /// deferred, and a close message for a waiting id drops its whole queue.
        /// </summary>
        private readonly Dictionary<GTShowMessageConst, Queue<GTShowProgressDialogMessage>> _msgWaiting = new Dictionary<GTShowMessageConst, Queue<GTShowProgressDialogMessage>>();

        /// <summary>
        /// Id that currently owns the progress dialog; None means the slot is free and the next
        /// open message claims it.
        /// </summary>
        private GTShowMessageConst _currentOpenDialog = GTShowMessageConst.None;

        private string _dialogResult;

        private bool _isSettingsOpen;

        /// <summary>
        /// Controller of the shown progress dialog, assigned only after the show task finishes.
        /// </summary>
        private ProgressDialogController _pdc;
        /// <summary>
        /// Pending show of the progress dialog. It is non-null from the moment the show starts, so
        /// updates that arrive before the controller exists do not open a second dialog. It is
        /// cleared on close, which also tells the pending show to discard its dialog.
        /// </summary>
        private Task<ProgressDialogController> _pdcTask;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="dialogCoordinator"></param>
        protected GTAbstractMainViewModel(IDialogCoordinator dialogCoordinator)
        {
            _dialogCoordinator = dialogCoordinator;

            // Init Messenger with message notification
            Messenger.Default.Register<GTShowProgressDialogMessage>(this, ShowProgress);
            // Both handlers are registered on this instance, so messages of these types sent
            // through the default messenger reach them.
            Messenger.Default.Register<GTAskUserMessage>(this, AskUser);

            // Themes
            Themes = new Dictionary<string, Func<string, bool>>
                         {
                             { "BlueTheme", OnTheme },
                             { "LightTheme", OnTheme },
                             { "DarkTheme", OnTheme }
                         };

            // Lenguaje
            Lang = new Dictionary<string, string>();
            FillLang();
        }

        /// <summary>
        ///     DialogResult
        /// </summary>
        public string DialogResult
        {
            get => _dialogResult;
            set
            {
                // Equal values return early, so no change notification is raised.
                if (_dialogResult == value)
                {
                    return;
                }

                _dialogResult = value;

                RaisePropertyChanged(nameof(DialogResult));
            }
        }

        /// <summary>
        ///     Error
        /// </summary>
        public override string Error => string.Empty;

        /// <summary>
        ///     Is settings opened or not
        /// </summary>
        public bool IsSettingsOpen
        {
            get => _isSettingsOpen;
            set
            {
                if (_isSettingsOpen == value)
                {
                    return;
                }

                _isSettingsOpen = value;

                RaisePropertyChanged(nameof(IsSettingsOpen));
            }
        }

        /// <summary>
        ///     Translations list
        /// </summary>
        public Dictionary<string, string> Lang { get; }

        /// <summary>
        ///     Themes list
        /// </summary>
        public Dictionary<string, Func<string, bool>> Themes { get; }

        /// <summary>
        ///     Title of window
        /// </summary>
        public string WindowTitle { get; protected set; }

        /// <summary>
        ///     Index for bindings
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public override string this[string columnName] => null;

        /// <summary>
        ///     Get item by Uri
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public object GetItem(object uri) => uri != null ? Menu.FirstOrDefault(m => m.NavigationDestination.Equals(uri)) : null;

        /// <summary>
        ///     Get optioon item
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public object GetOptionsItem(object uri) => uri != null ? OptionsMenu.FirstOrDefault(m => m.NavigationDestination.Equals(uri)) : null;

        /// <summary>
        ///     Change theme by theme name
        /// </summary>
        /// <param name="name"></param>
        internal static void ChangeTheme(string name)
        {
            // The bool result from OnTheme is discarded, and unknown names fall back to the blue
            // theme.
            OnTheme(name);
        }

        protected override void ChangeSetting(string propertyName)
        {
        }

        /// <summary>
        /// Shared by all three Themes entries and by ChangeTheme. Only the exact names DarkTheme
        /// and LightTheme select those themes; any other string, including BlueTheme or null,
        /// switches to the blue theme.
        /// </summary>
        private static bool OnTheme(string name)
        {
            switch (name)
            {
                case "DarkTheme":
                    return GTThemeSwitcher.DarkTheme();

                case "LightTheme":
                    return GTThemeSwitcher.LightTheme();

                default:
                    return GTThemeSwitcher.BlueTheme();
            }
        }

        private async Task AskUserAsync(GTAskUserMessage obj)
        {
            // Defaults used when the message brings no settings: animated show and hide with the
            // accented color scheme.
            MetroDialogSettings settings = new MetroDialogSettings
                                               {
                                                   AnimateHide = true,
                                                   AnimateShow = true,
                                                   ColorScheme = MetroDialogColorScheme.Accented
                                               };

            if (obj.DialogSettings != null)
            {
                // Overlays the message's own settings on these defaults.
                CopyValues(settings, obj.DialogSettings);
            }

            // ConfigureAwait(true) resumes on the captured context, so the callback runs there.
            MessageDialogResult result = await _dialogCoordinator.ShowMessageAsync(this, obj.Title, obj.Message, obj.ButtonStyle, settings).ConfigureAwait(true);

            // The callback is optional and receives the button the user chose.
            obj.Callback?.Invoke(result);
        }

        /// <summary>
        /// Messenger entry point. It starts the dialog without awaiting it, so the sender's Send
        /// returns while the dialog is still open and the callback fires later.
        /// </summary>
        private void AskUser(GTAskUserMessage obj)
        {
            // ReSharper disable once CSharpWarnings::CS4014
            AskUserAsync(obj).ConfigureAwait(true);
        }

        private static void CopyValues<T>(T target, T source)
        {
            // Walks the public properties of T that have both a getter and a setter.
            foreach (PropertyInfo p in typeof(T).GetProperties().Where(prop => prop.CanRead && prop.CanWrite))
            {
                object defValue = p.GetValue(source, null);
                // Only null values are skipped. Value-type properties box to non-null objects, so
                // they are always copied whatever their value; only null reference properties
                // leave the target's existing value.
                if (defValue != null)
                {
                    p.SetValue(target, defValue, null);
                }
            }
        }

        private void CloseProgress()
        {
            // ReSharper disable once RedundantAssignment
            _pdc?.CloseAsync();
            // The close is started but not awaited. Clearing _pdcTask as well lets a show that is
            // still pending notice, when it completes, that it is stale and close its own dialog.
            _pdc = null;
            _pdcTask = null;
        }

        private async Task DoShowProgress(GTShowProgressDialogMessage obj)
        {
            // The message may use the dialog if no id owns it or if its own id already does, and
            // it then claims the slot.
            if (_currentOpenDialog == GTShowMessageConst.None || _currentOpenDialog == obj.Id)
            {
                _currentOpenDialog = obj.Id;

                // A dialog exists or is being opened, so the message only updates it.
                if (_pdc != null || _pdcTask != null)
                {
                    SetProgressMessage(obj.Detail);
                    // A Progress of exactly -1 means text only. For 0.4 the test is |1.4| > 0 and
                    // the value is set; for -1 it is 0 and only the message changes. Both updates
                    // go through _pdc and have no effect while the show is still pending.
                    if (Math.Abs(obj.Progress - -1) > 0)
                    {
                        SetProgressValue(obj.Progress);
                    }
                }
                else
                {
                    // Without a Title no dialog is opened, and the message only claims the slot.
                    if (obj.Title != null)
                    {
                        await ShowProgressCoordinatorAsync(obj).ConfigureAwait(true);
                    }
                }
            }
            else
            {
                // Another id owns the dialog, so the message waits in the queue for its own id.
                if (!_msgWaiting.ContainsKey(obj.Id))
                {
                    if (!obj.Show)
                    {
                        return;
                    }

                    _msgWaiting.Add(obj.Id, new Queue<GTShowProgressDialogMessage>());
                }

                _msgWaiting[obj.Id].Enqueue(obj);
            }

            // The sender's callback runs after the message was applied or queued, or after an
            // opened dialog finished showing; only the early return above skips it.
            obj.DoCallback();
        }

        private void FillLang()
        {
            // Maps translation resource file names to their language codes.
            Lang.Add("lang.de.xaml", "de");
            Lang.Add("lang.en.xaml", "en");
        }

        private void SetProgressMessage(string message)
        {
            _pdc?.SetMessage(message);
        }

        private void SetProgressValue(double progress)
        {
            _pdc?.SetProgress(progress);
        }

        /// <summary>
        ///     ShowProgressAsync
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private async Task ShowProgressAsync(GTShowProgressDialogMessage obj)
        {
            // A message with Show false is a close request and never reaches DoShowProgress.
            if (!obj.Show)
            {
                if (_currentOpenDialog == obj.Id)
                {
                    CloseProgress();
                    _currentOpenDialog = GTShowMessageConst.None;
                }
                else
                {
                    // A close from an id that does not own the dialog drops any of its waiting
                    // messages and changes nothing else.
                    _msgWaiting.Remove(obj.Id);
                    return;
                }

                if (_msgWaiting.Count > 0)
                {
                    // One waiting id takes over the slot before its messages are replayed, so each
                    // of them passes the ownership test in DoShowProgress.
                    KeyValuePair<GTShowMessageConst, Queue<GTShowProgressDialogMessage>> tmp = _msgWaiting.First();
                    _currentOpenDialog = tmp.Key;
                    while (tmp.Value.Count > 0)
                    {
                        // Each replay runs synchronously up to its first await. The first message
                        // with a Title starts a new dialog and sets _pdcTask; later ones only try
                        // to update it.
                        ShowProgress(tmp.Value.Dequeue());
                    }

                    _msgWaiting.Remove(tmp.Key);

                    // The slot stays with the replayed id until its close message arrives, unless it
                    // opened no dialog and no other id is queued.
                    if (_pdcTask == null && _msgWaiting.Count == 0)
                    {
                        _currentOpenDialog = GTShowMessageConst.None;
                    }
                }
                else
                {
                    // Nothing is waiting, so the slot is freed.
                    _currentOpenDialog = GTShowMessageConst.None;
                }

                return;
            }

            await DoShowProgress(obj).ConfigureAwait(true);
        }

        /// <summary>
        /// Messenger entry point and replay path. It is not awaited, so each message is processed
        /// in arrival order up to its first await.
        /// </summary>
        private void ShowProgress(GTShowProgressDialogMessage obj)
        {
            // ReSharper disable once CSharpWarnings::CS4014
            ShowProgressAsync(obj).ConfigureAwait(true);
        }

        /// <summary>
        ///     ShowProgressCoordinator
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="closeable"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        private async Task ShowProgressCoordinatorAsync(GTShowProgressDialogMessage obj, bool closeable = false, MetroDialogSettings settings = null)
        {
            // The task is stored before awaiting, so later messages see a dialog as opening right
            // away.
            Task<ProgressDialogController> task = _dialogCoordinator.ShowProgressAsync(this, obj.Title, obj.Detail, closeable, settings);
            _pdcTask = task;
            ProgressDialogController controller = await task.ConfigureAwait(true);
            // If the dialog was closed, or another show started, while this one was opening,
            // _pdcTask no longer matches. The new dialog is then closed at once and not kept.
            if (_pdcTask != task)
            {
                await controller.CloseAsync().ConfigureAwait(true);
                return;
            }

            _pdc = controller;
            // The dialog starts in indeterminate mode; later messages with a Progress other than
            // -1 set a value.
            _pdc.SetIndeterminate();
        }
    }
}
