/*
 * Base view model for a main window that turns messenger messages into MahApps dialogs: yes/no
 * prompts, and one shared progress dialog that several operations, each identified by a
 * GTShowMessageConst id, can hold open together. OpenProgress registers an id with an empty queue
 * and creates the dialog if none exists. ShowProgress applies an update unless a higher id
 * currently owns the dialog, in which case the update is queued. CloseProgress drops an id and
 * either closes the dialog or hands it to the highest waiting id, which replays its queue. The
 * controller, queues, waiting list and current id are shared by background tasks under Semaphore2.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.Messages;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using NLog;
using Shared.Const;
using Shared.i18n;
using Shared.Messages;
using Shared.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Shared.ViewModel
{
	public abstract class GTAbstractMainViewModel : GTMenuViewModelBase
	{
		protected const String DefaultSupportPageDe = @"https://www.galrora.de/de/kontakt/support.html";
		protected const String DefaultSupportPageEn = @"https://www.galrora.co.uk/en/contact/support.html";

		protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// OpenProgress takes this with a 100 ms timeout; when it is not obtained, the open goes
		/// ahead anyway and no release follows.
		/// </summary>
		private static readonly SemaphoreSlim Semaphore = new(1);
		/// <summary>
		/// Guards creating and closing the shared progress dialog controller so the two never
		/// overlap, and the waiting queues and list.
		/// </summary>
		private static readonly SemaphoreSlim Semaphore2 = new(1);

		private readonly IDialogCoordinator _dialogCoordinator;
		/// <summary>
		/// One update queue per registered id; a key's presence marks the id as open, and the
		/// dialog closes once no key remains.
		/// </summary>
		private readonly Dictionary<GTShowMessageConst, Queue<GTShowProgressDialogMessage>> _msgWaiting = new();
		/// <summary>
		/// Open requests whose title has not been shown yet; CloseProgress hands the dialog to the
		/// highest id in this list.
		/// </summary>
		private readonly List<GTOpenProgressDialogMessage> _waitingDialog;
		private Visibility _menuItemVisibility;
		/// <summary>
		/// Id whose updates currently reach the dialog; ids are compared by their enum values.
		/// </summary>
		private GTShowMessageConst _currentOpenDialog = GTShowMessageConst.None;

		/// <summary>
		/// Shared dialog controller; null means no progress dialog is shown.
		/// </summary>
		private ProgressDialogController _pdc;

		protected GTAbstractMainViewModel(IDialogCoordinator dialogCoordinator, Visibility menuItemVisibility)
		{
			_dialogCoordinator = dialogCoordinator;

			_waitingDialog = new List<GTOpenProgressDialogMessage>();

			Messenger.Default.Register<GTAskUserMessage>(this, AskUser);
			Messenger.Default.Register<GTShowProgressDialogMessage>(this, ShowProgress);
			Messenger.Default.Register<GTOpenProgressDialogMessage>(this, OpenProgress);
			Messenger.Default.Register<GTCloseProgressDialogMessage>(this, CloseProgress);
			Messenger.Default.Register<GTLangChangedMessage>(this, LangChanged);

			// Lang must exist before FillLang adds the localization files to it.
			Lang = new Dictionary<String, String>();
			FillLang();

			OpenAdminStarter = new GTDelegateCommand(OpenTheOther);
			SaveCommand = new GTDelegateCommand(SaveCmd);
			RefreshProjects = new GTDelegateCommand(RefreshCmd);
			StartSync = new GTDelegateCommand(StartSyncCmd);
			PauseResumeSync = new GTDelegateCommand(PauseResumeSyncCmd);
			OpenAbout = new GTDelegateCommand(OpenAboutCmd);
			OpenOpenLogFile = new GTDelegateCommand(OpenOpenLogFileCmd);
			OpenAdminMessages = new GTDelegateCommand(OpenAdminMessagesCmd);
			OpenSyncLogFile = new GTDelegateCommand(OpenSyncLogFileCmd);
			QuitCommand = new GTDelegateCommand(QuitCommandCmd);

			MenuItemVisibility = menuItemVisibility;
		}

		public Dictionary<string, string> Lang { get; }

		public Visibility MenuItemVisibility
		{
			get => _menuItemVisibility;
			set => SetProperty(ref _menuItemVisibility, value);
		}

		public GTDelegateCommand OpenAbout { get; set; }
		public GTDelegateCommand OpenAdminMessages { get; set; }
		public GTDelegateCommand OpenAdminStarter { get; set; }
		public GTDelegateCommand OpenHelpCommand { get; set; }
		public GTDelegateCommand OpenOpenLogFile { get; set; }
		public GTDelegateCommand OpenSyncLogFile { get; set; }
		public GTDelegateCommand PauseResumeSync { get; set; }
		public GTDelegateCommand QuitCommand { get; set; }
		public GTDelegateCommand RefreshProjects { get; set; }
		public GTDelegateCommand SaveCommand { get; set; }
		public GTDelegateCommand StartSync { get; set; }

		public String WindowTitle { get; protected set; }

		protected void AddGeneralOptions()
		{
		}

		protected abstract void LangChanged(GTLangChangedMessage obj);

		protected static void OpenHome()
		{
			Process.Start(GTAppUtil.GetUserHome());
		}

		protected static void OpenLogFile()
		{
			try
			{
				Process.Start(Path.Combine(GTAppUtil.GetUserHome(), GTAbstractGlobals.LogfileName));
			}
			catch
			{
				Messenger.Default.Send(new GTAskUserMessage("Log not found", "Logfile not found", MessageDialogStyle.Affirmative, null, GTAskUserMessage.OkCancelDialogSettings));
			}
		}

		public Object GetItem(Object uri)
		{
			// A null uri returns null without scanning; otherwise it returns the first menu entry
			// whose destination equals uri, or null.
			return uri == null ? null : Menu.FirstOrDefault(m => m.NavigationDestination.Equals(uri));
		}

		public Object GetOptionsItem(Object uri)
		{
			return null;
		}
		
		protected abstract void OpenAboutCmd();
		protected abstract void OpenAdminMessagesCmd();
		protected abstract void OpenOpenLogFileCmd();
		protected abstract void OpenSyncLogFileCmd();
		protected abstract void OpenTheOther();
		protected abstract void PauseResumeSyncCmd();
		protected abstract void RefreshCmd();
		protected abstract void SaveCmd();
		protected abstract void StartSyncCmd();

		public void ShowProgress(GTShowProgressDialogMessage obj)
		{
			if (obj == null)
				return;

			// Worker processes show no dialog; the callback runs at once.
			if (GTAbstractGlobals.CmdArgs.ContainsKey("gardenor:worker"))
			{
				obj.DoCallback();
				return;
			}

			DoShowProgress(obj);
		}

		internal static void ChangeLang(String name)
		{
			GTLangUtil.SwitchLanguage(name);

			// Broadcast after the switch so that registered handlers, such as each view model's
			// LangChanged, re-read translated text.
			Messenger.Default.Send(default(GTLangChangedMessage));
		}

		internal static void ChangeTheme(String name)
		{
			switch (name)
			{
				case "LightThemeEntry":
					GTAbstractGlobals.ThemeManager.LightTheme();
					break;
				default:
					GTAbstractGlobals.ThemeManager.DarkTheme();
					break;
			}
			Messenger.Default.Send(default(GTThemeChangedMessage));
		}

		internal static void EnterConstructionMode()
		{
			Messenger.Default.Send(new GTAddAppStatus(AppStatus.GTAppStates.UnderConstruction));
		}

		internal async Task<Boolean> LeaveConstructionModeAsync(System.Windows.Controls.MenuItem underConstruction = null)
		{
			// The continuation resumes on the captured context, where the menu item is re-checked
			// below.
			var result = await _dialogCoordinator.ShowMessageAsync(this, GTLangUtil.GetTranslation("Leave_SyncPause"),
				GTLangUtil.GetTranslation("Leave_SyncPause_Text"), MessageDialogStyle.AffirmativeAndNegative, GTAskUserMessage.YesNoDialogSettings).ConfigureAwait(true);

			switch (result)
			{
				case MessageDialogResult.Affirmative:
					Messenger.Default.Send(new GTRemoveAppStatus(AppStatus.GTAppStates.UnderConstruction));
					break;
				// Any answer other than Affirmative, including dismissal, keeps construction mode
				// and checks the menu item again.
				default:
					if (underConstruction != null)
						underConstruction.IsChecked = true;
					return false;
				}

			return true;
		}

		private static void QuitCommandCmd()
		{
			Messenger.Default.Send(default(GTShutdownMessage));
		}

		private void AskUser(GTAskUserMessage obj)
		{
			// Not awaited: the handler returns before the user answers, and Callback runs later
			// with the result.
			AskUserAsync(obj).ConfigureAwait(true);
		}

		private async Task AskUserAsync(GTAskUserMessage obj)
		{
			// The browser stays hidden while the dialog is up and is shown again only after an
			// Affirmative answer.
			if (obj.WebBrowser != null)
				DispatcherHelper.CheckBeginInvokeOnUI(() => obj.WebBrowser.Visibility = Visibility.Collapsed);

			var result = await _dialogCoordinator.ShowMessageAsync(this, obj.Title, obj.Message, obj.ButtonStyle, obj.DialogSettings).ConfigureAwait(true);

			if (obj.WebBrowser != null && result == MessageDialogResult.Affirmative)
				DispatcherHelper.CheckBeginInvokeOnUI(() => obj.WebBrowser.Visibility = Visibility.Visible);

			obj.Callback?.Invoke(result);
		}

		/// <summary>
		/// Drops the closed id. If no id is left registered, the dialog closes. Otherwise the
		/// highest waiting id takes over the title and replays its queued updates.
		/// </summary>
		private void CloseProgress(GTCloseProgressDialogMessage obj)
		{
			Task.Run(async () =>
			{
				await Semaphore2.WaitAsync();

				try
				{
					// Both collections forget the id, so any updates still queued for it are
					// dropped.
					_msgWaiting.Remove(obj.Id);
					_waitingDialog.RemoveAll(x => x.Id == obj.Id);

					if (_msgWaiting.Count == 0)
					{
						DoCloseProgress();
						_currentOpenDialog = GTShowMessageConst.None;
						return;
					}

					if (_waitingDialog.Count > 0)
					{
						// Example: with waiting ids 3 and 5, id 5 takes over the title and its
						// queued updates.
						var mId = _waitingDialog.Max(x => x.Id);
						var waitingDialog = _waitingDialog.First(x => x.Id == mId);

						_pdc?.SetTitle(waitingDialog.Title);

						// If the chosen id has no queue, only its title is applied and the current
						// id stays unchanged.
						if (!_msgWaiting.ContainsKey(mId))
							return;

						var nextToShow = _msgWaiting[mId];
						_currentOpenDialog = mId;

						while (nextToShow.Count > 0)
						{
							// Each replay runs in a separate task that waits for Semaphore2, which
							// this task holds, so replays apply after the release. By then the
							// current id is mId or None, and either value passes the id test.
							ShowProgress(nextToShow.Dequeue());
						}

						_msgWaiting.Remove(mId);
						_waitingDialog.Remove(waitingDialog);

						if (_waitingDialog.Count == 0)
							_currentOpenDialog = GTShowMessageConst.None;
					}
					else
					{
						_currentOpenDialog = GTShowMessageConst.None;
					}
				}
				finally
				{
					Semaphore2.Release();
				}
			});
		}

		/// <summary>
		/// Closes in the background. It first polls up to 500 × 10 ms = 5 s for the controller to
		/// exist and the waiting list to empty, then waits up to 8 s for the lock, which it holds
		/// until the close is done. An id opened meanwhile keeps the dialog. It then polls up
		/// to 500 × 5 ms = 2.5 s for CloseAsync to finish, and clears all queue state.
		/// </summary>
		private void DoCloseProgress()
		{
			try
			{
				Logger.Debug("Dialog closing event received.");

				Task.Run(() =>
				{
					int count = 0;

					while ((_pdc == null || _waitingDialog.Count > 0) && count < 500)
					{
						Thread.Sleep(10);
						count++;
					}

					// After 8 s without the lock, the close runs unlocked, and the finally block
					// skips the release.
					bool entered = Semaphore2.Wait(8000);

					try
					{
						if (_msgWaiting.Count > 0)
							return;

						Logger.Debug("Start closing dialog");

						Task task = _pdc?.CloseAsync();

						int subCount = 0;
						// When no controller exists, task is null and the wait is skipped.
						while (task?.IsCompleted == false && !task.IsCanceled && subCount < 500)
						{
							Thread.Sleep(5);
							subCount++;
						}

						_msgWaiting.Clear();
						_currentOpenDialog = GTShowMessageConst.None;
						_waitingDialog.Clear();

						Logger.Debug("Dialog closed");

						// Cleared last, so the next OpenProgress sees no dialog and creates a
						// fresh one.
						_pdc = null;
					}
					catch
					{
						// ignored
					}
					finally
					{
						if (entered)
							Semaphore2.Release();
					}
				});
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
			}
		}

		private void DoShowProgress(GTShowProgressDialogMessage obj)
		{
			// Not awaited, so the callback below runs before the update is applied or queued.
			ShowProgressAsync(obj).ConfigureAwait(false);
			obj.DoCallback();
		}

		private void FillLang()
		{
			String[] files = Directory.GetFiles(GTAppUtil.GetLocalizationDir(), "*.xaml");

			foreach (String fileName in files)
			{
				String xamlFile = Path.GetFileName(fileName);
				// Example: "Strings.de.xaml" maps the full file name to "de". A file name with no
				// dot throws IndexOutOfRangeException here, which propagates out of the
				// constructor.
				String lang = xamlFile.Split('.')[1];

				if (lang != "default")
					Lang.Add(xamlFile, lang);
			}
		}

		private void OpenProgress(GTOpenProgressDialogMessage obj)
		{
			Task.Run(() =>
			{
				bool entered = false;

				try
				{
					entered = Semaphore.Wait(100);

					Semaphore2.Wait();

					try
					{
						// A repeated open for an id that is already registered is ignored; the
						// callback in finally still runs.
						if (_msgWaiting.ContainsKey(obj.Id))
							return;

						_msgWaiting[obj.Id] = new Queue<GTShowProgressDialogMessage>();
						_waitingDialog.Add(obj);
					}
					finally
					{
						Semaphore2.Release();
					}

					// Only an open that finds no dialog creates one. It then polls up to 500 × 100
					// ms = 50 s for the dialog to appear.
					if (_pdc == null)
					{
						int iCounter = 0;
						Task task = ShowProgressCoordinatorAsync(obj);

						while (task?.IsCompleted == false && !task.IsCanceled && iCounter < 500)
						{
							Thread.Sleep(100);
							iCounter++;
						}
					}
					else if (_currentOpenDialog < obj.Id)
						_currentOpenDialog = obj.Id;
				}
				catch (Exception ex)
				{
					Logger.Debug(ex);
				}
				finally
				{
					if (entered)
						Semaphore.Release();
					// The callback runs after success, a duplicate open or an exception.
					obj.DoCallback();
				}
			});
		}

		private void SetProgressMessage(String message)
		{
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
			{
				// Runs on the UI thread and is skipped if the dialog has closed by then.
				if (_pdc?.IsOpen ?? false)
					_pdc?.SetMessage(message);
			});
		}

		private void SetProgressValue(Double progress)
		{
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
			{
				if (_pdc?.IsOpen ?? false)
					_pdc?.SetProgress(progress);
			});
		}

		private async Task ShowProgressAsync(GTShowProgressDialogMessage obj)
		{
			await Task.Run(async () =>
			{
				await Semaphore2.WaitAsync();

				try
				{
					// Example: with current id 5, an update for id 3 is queued if id 3 is
					// registered and dropped otherwise. An update for id 7, or for RestartLocal,
					// becomes current.
					if (_currentOpenDialog != GTShowMessageConst.None && _currentOpenDialog != obj.Id &&
					    obj.Id < _currentOpenDialog && obj.Id != GTShowMessageConst.RestartLocal)
					{
						if (_msgWaiting.ContainsKey(obj.Id))
							_msgWaiting[obj.Id].Enqueue(obj);

						return;
					}

					_currentOpenDialog = obj.Id;

					if (_pdc != null)
					{
						SetProgressMessage(obj.Detail);

						// A progress of -1 means no value, so only the message is set.
						if (Math.Abs(obj.Progress - -1) > 0)
							SetProgressValue(obj.Progress);
					}
					else if (_msgWaiting.ContainsKey(obj.Id))
						_msgWaiting[obj.Id].Enqueue(obj);
				}
				catch
				{
					// ignored
				}
				finally
				{
					Semaphore2.Release();
				}
			});
		}

		private async Task ShowProgressCoordinatorAsync(GTOpenProgressDialogMessage obj, Boolean closeable = false,
			MetroDialogSettings settings = null)
		{
			// OpenProgress calls this only after it has released Semaphore2, so the wait here
			// cannot deadlock against that caller.
			await Semaphore2.WaitAsync();

			try
			{
				if (_waitingDialog.All(x => x.Id != obj.Id))
					_waitingDialog.Add(obj);

				if (_pdc == null)
				{
					settings ??= new MetroDialogSettings();
					_currentOpenDialog = obj.Id;

					_pdc = await _dialogCoordinator.ShowProgressAsync(this, obj.Title, obj.Detail ?? String.Empty, closeable, settings);

					_pdc.SetIndeterminate();
					// Once its title is shown, the open request leaves the waiting list, so
					// CloseProgress will not pick it.
					_waitingDialog.Remove(obj);

					Thread.Sleep(200);
				}

				// A lower id keeps the current title, and its queued updates stay queued.
				if(_currentOpenDialog <= obj.Id) {
				_pdc.SetTitle(obj.Title);
					
				if (!_msgWaiting.ContainsKey(obj.Id)) return;

				var nextToShow = _msgWaiting[obj.Id];

				while (nextToShow.Count > 0)
				{
					// The replays go through ShowProgressAsync tasks, which apply only after this
					// method releases the lock.
					ShowProgress(nextToShow.Dequeue());
				}
			}
}
			finally
			{
				Semaphore2.Release();
			}
		}
	}
}
