/*
 * Base main-window view model that shows the progress and question dialogs other code requests
 * over the Messenger, and exposes the theme and language lists. The constructor subscribes
 * ShowProgress to GTShowProgressDialogMessage and AskUser to GTAskUserMessage; both start async
 * work without awaiting it. Progress messages carry an Id. The first source to show a dialog owns
 * it through _currentOpenDialog, and later messages with that Id update its text and value.
 * Messages from other sources wait in _msgWaiting, keyed by Id. When the owner sends Show false,
 * the dialog closes and the first waiting queue is replayed, so its source opens the next dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using RENNELIO.i18n;
using RENNELIO.Messages;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using static RENNELIO.Const.GTShowMessageConst;

namespace RENNELIO.ViewModel
{
    public abstract class GTAbstractMainViewModel : GTMenuViewModelBase
    {
        private readonly IDialogCoordinator _dialogCoordinator;
        /// <summary>
        /// One queue per waiting source Id, holding that source's messages in arrival order until
        /// it becomes the owner.
        /// </summary>
        private readonly Dictionary<Const.GTShowMessageConst, Queue<GTShowProgressDialogMessage>> _msgWaiting = new Dictionary<Const.GTShowMessageConst, Queue<GTShowProgressDialogMessage>>();
        /// <summary>
        /// Id of the source that owns the progress dialog, or None while no source does.
        /// </summary>
        private Const.GTShowMessageConst _currentOpenDialog;
        private string _dialogResult;
        private bool _isSettingsOpen;
        /// <summary>
        /// _pdc is set only once the dialog is fully shown; _pdcTask is set as soon as opening
        /// starts, so messages arriving in between are treated as updates to an existing dialog
        /// rather than opening a second one.
        /// </summary>
        private ProgressDialogController _pdc;
        private Task<ProgressDialogController> _pdcTask;

        public string DialogResult
        {
            get => _dialogResult;
            set
            {
                if (_dialogResult == value)
                    return;
                _dialogResult = value;
                RaisePropertyChanged(nameof(DialogResult));
            }
        }

        public override string Error => string.Empty;

        public bool IsSettingsOpen
        {
            get => _isSettingsOpen;
            set
            {
                if (_isSettingsOpen == value)
                    return;
                _isSettingsOpen = value;
                RaisePropertyChanged(nameof(IsSettingsOpen));
            }
        }

        public Dictionary<string, string> Lang { get; }
        public Dictionary<string, Func<string, bool>> Themes { get; }
        public string WindowTitle { get; protected set; }
        public override string this[string columnName] => null;

        protected GTAbstractMainViewModel(IDialogCoordinator dialogCoordinator)
        {
            _dialogCoordinator = dialogCoordinator;
            var dialogSettings = new MetroDialogSettings
            {
                AffirmativeButtonText = Application.Current.TryFindResource("Global_Ok") == null ? "OK" : Application.Current.TryFindResource("Global_Ok").ToString(),
                NegativeButtonText = Application.Current.TryFindResource("Global_Cancel") == null ? "CANCEL" : Application.Current.TryFindResource("Global_Cancel").ToString(),
                AnimateHide = true,
                AnimateShow = true,
                ColorScheme = MetroDialogColorScheme.Accented
            };
            Messenger.Default.Register<GTShowProgressDialogMessage>(this, ShowProgress);
            Messenger.Default.Register<GTAskUserMessage>(this, AskUser);
            // Every theme name maps to the same OnTheme, which itself switches on the name it is
            // given.
            Themes = new Dictionary<string, Func<string, bool>>
            {
                {"BlueTheme", OnTheme},
                {"LightTheme", OnTheme},
                {"DarkTheme", OnTheme}
            };
            Lang = new Dictionary<string, string>();
            FillLang();
        }

        /// <summary>
        /// Returns the first Menu item whose destination equals uri; items without a destination
        /// report "/", so a "/" uri matches them. A null uri yields null.
        /// </summary>
        public object GetItem(object uri)
        {
            if (uri == null)
                return null;
            return Menu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));
        }

        public object GetOptionsItem(object uri)
        {
            if (uri == null)
                return null;
            return OptionsMenu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));
        }

        internal static void ChangeTheme(string name)
        {
            OnTheme(name);
        }

        protected override void ChangeSetting(string propertyName)
        {
        }

        /// <summary>
        /// Returns whatever the theme manager reports; "DarkTheme" and "LightTheme" pick their own
        /// theme and any other name picks the blue one.
        /// </summary>
        private static bool OnTheme(string name)
        {
            switch (name)
            {
                case "DarkTheme":
                    return GTGlobals.ThemeManager.DarkTheme();
                case "LightTheme":
                    return GTGlobals.ThemeManager.LightTheme();
                default:
                    return GTGlobals.ThemeManager.BlueTheme();
            }
        }

        private async Task AskUserAsync(GTAskUserMessage obj)
        {
            var dialogSettings = new MetroDialogSettings
            {
                AnimateHide = true,
                AnimateShow = true,
                ColorScheme = MetroDialogColorScheme.Accented
            };
            // Non-null properties from the message override the defaults, e.g. custom button
            // texts, while null ones keep the animation and colour defaults.
            if (obj.DialogSettings != null)
                CopyValues(dialogSettings, obj.DialogSettings);
            var result = await _dialogCoordinator.ShowMessageAsync(this, obj.Title, obj.Message, obj.ButtonStyle, dialogSettings).ConfigureAwait(true);
            // The callback receives the button the user chose, and it runs only after the dialog
            // has closed.
            obj.Callback?.Invoke(result);
        }

        private void AskUser(GTAskUserMessage obj)
        {
            AskUserAsync(obj).ConfigureAwait(true);
        }

        /// <summary>
        /// Reflects over the public properties of the static type T, not the runtime type. Null
        /// reference values are skipped, but value-type properties are always copied because a
        /// boxed value is never null, so a false in source overwrites target.
        /// </summary>
        private static void CopyValues<T>(T target, T source)
        {
            var t = typeof(T);

            var properties = t.GetProperties().Where(prop => prop.CanRead && prop.CanWrite);

            foreach (var prop in properties)
            {
                var value = prop.GetValue(source, null);
                if (value != null)
                    prop.SetValue(target, value, null);
            }
        }

        private void CloseProgress()
        {
            // Closing is started but not awaited; clearing both fields lets the next message open
            // a fresh dialog, and lets an open still in progress see that it was cancelled.
            _pdc?.CloseAsync();
            _pdc = null;
            _pdcTask = null;
        }

        private async Task DoShowProgress(GTShowProgressDialogMessage obj)
        {
            // Handles the case where the dialog is free or already belongs to this source; this
            // source claims or keeps ownership.
            if (_currentOpenDialog == None || _currentOpenDialog == obj.Id)
            {
                _currentOpenDialog = obj.Id;
                // While only _pdcTask is set, _pdc is still null, so these updates are dropped
                // without error.
                if (_pdc != null || _pdcTask != null)
                {
                    SetProgressMessage(obj.Detail);
                    // True for every Progress except exactly -1; e.g. 0.5 sets the bar to 0.5,
                    // while -1 leaves the current value.
                    if (Math.Abs(obj.Progress - -1) > 0)
                        SetProgressValue(obj.Progress);
                }
                else if (obj.Title != null)
                {
                    await ShowProgressCoordinatorAsync(
                        obj).ConfigureAwait(true);
                }
            }
            else
            {
                // A message from another source is held in that source's queue until the current
                // owner closes its dialog.
                if (!_msgWaiting.ContainsKey(obj.Id))
                {
                    if (!obj.Show)
                        return;
                    _msgWaiting.Add(obj.Id, new Queue<GTShowProgressDialogMessage>());
                }

                _msgWaiting[obj.Id].Enqueue(obj);
            }

            // Runs after the message has been shown, updated or queued, so a queued sender is not
            // held until its dialog actually appears.
            obj.DoCallback();
        }

        private void FillLang()
        {
            try
            {
                // The culture is the second dot-separated part of each file name: "lang.de.xaml"
                // adds key "lang.de.xaml" with value "de", and "lang.default.xaml" is skipped.
                foreach (var f in Directory.GetFiles(GetLocalizationDir(), "*.xaml"))
                {
                    var name = Path.GetFileName(f);
                    var cultInfo = name.Split('.')[1];
                    if (cultInfo == "default")
                        continue;
                    Lang.Add(name, cultInfo);
                }
            }
            catch
            {
                Lang.Add("lang.de.xaml", "de");
                Lang.Add("lang.en.xaml", "en");
            }
        }

        private void SetProgressMessage(string message)
        {
            _pdc?.SetMessage(message);
        }

        private void SetProgressValue(double progress)
        {
            _pdc?.SetProgress(progress);
        }

        private static string GetLocalizationDir()
        {
            return Path.Combine(AppContext.BaseDirectory, "i18N");
        }

        private async Task ShowProgressAsync(GTShowProgressDialogMessage obj)
        {
            if (!obj.Show)
            {
                // A close from the owner shuts the dialog and frees ownership; a close from any
                // other source only discards that source's waiting messages.
                if (_currentOpenDialog == obj.Id)
                {
                    CloseProgress();
                    _currentOpenDialog = None;
                }
                else
                {
                    _msgWaiting.Remove(obj.Id);
                    return;
                }

                if (_msgWaiting.Count > 0)
                {
                    var first = _msgWaiting.First();
                    _currentOpenDialog = first.Key;
                    // Each replayed message runs synchronously up to its first await, and opening
                    // a dialog sets _pdcTask before that await, so the check below sees the new
                    // dialog.
                    while (first.Value.Count > 0)
                        ShowProgress(first.Value.Dequeue());
                    _msgWaiting.Remove(first.Key);
                    // Ownership is reset only when no dialog is open or opening and nothing else
                    // waits; otherwise the replayed source stays owner.
                    if (_pdcTask == null && _msgWaiting.Count == 0)
                        _currentOpenDialog = None;
                }
                else
                {
                    _currentOpenDialog = None;
                }

                return;
            }

            await DoShowProgress(obj).ConfigureAwait(true);
        }

        private void ShowProgress(GTShowProgressDialogMessage obj)
        {
            // Messenger handlers are synchronous, so the async work is started and left running.
            ShowProgressAsync(obj).ConfigureAwait(true);
        }

        private async Task ShowProgressCoordinatorAsync(GTShowProgressDialogMessage obj, bool closeable = false, MetroDialogSettings settings = null)
        {
            var task = _dialogCoordinator.ShowProgressAsync(this, obj.Title, obj.Detail, closeable, settings);
            // Recorded before awaiting, so CloseProgress or a later open can replace or clear it
            // while the dialog is still appearing.
            _pdcTask = task;
            var pdc = await task.ConfigureAwait(true);
            // If _pdcTask changed while the dialog was appearing, this dialog is no longer wanted
            // and is closed at once.
            if (_pdcTask != task)
            {
                await pdc.CloseAsync().ConfigureAwait(true);
                return;
            }
            _pdc = pdc;
            // The bar stays indeterminate until a message carries a Progress other than -1.
            _pdc.SetIndeterminate();
        }
    }
}
