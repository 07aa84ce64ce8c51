/*
 * Registers for help navigation, ask-user, flyout and progress-dialog messages in the constructor,
 * but the visibility handlers act only after a derived page calls Init with its browser. Derived
 * pages call Dispose(true) on unload to dispose that browser. Navigate has no Init check; a
 * failure there, including a missing browser, is caught and ignored.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GARDENOR.Shared.Messages;
using GARDENOR.Shared.UI;

using Shared.Messages;

namespace GARDENOR.Configurator.UI
{
	/// <summary>
	/// Base page that hosts a help browser and hides it while dialogs, flyouts or progress dialogs are shown.
	/// </summary>
	public class GTGenericBrowserPage : GTPage, IDisposable
	{
		private WebBrowser _browser;
		/// <summary>
		/// Set by Init; visibility handlers return while it is false.
		/// </summary>
		private bool _isInit;

		protected GTGenericBrowserPage()
		{
			Messenger.Default.Register<GTHelpBrowseMessage>(this, Navigate);
			Messenger.Default.Register<GTAskUserMessage>(this, SetWebBrowser);
			Messenger.Default.Register<GTShowFlyout>(this, ShowHideBrowser);
			Messenger.Default.Register<GTCloseProgressDialogMessage>(this, ShowBrowser);
			Messenger.Default.Register<GTOpenProgressDialogMessage>(this, CloseBrowser);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				_browser?.Dispose();
		}

		protected void Init(WebBrowser browser)
		{
			_isInit = true;
			_browser = browser;
		}

		private void CloseBrowser(GTOpenProgressDialogMessage obj)
		{
			if (!_isInit)
				return;

			// DispatcherHelper runs the visibility change on the UI thread.
			DispatcherHelper.CheckBeginInvokeOnUI(() => _browser.Visibility = Visibility.Collapsed);
		}

		private void Navigate(GTHelpBrowseMessage obj)
		{
			try
			{
				// Navigates only when the destination exists as a file path.
				if (File.Exists(obj.Destination))
					_browser.Navigate(new Uri(obj.Destination));
			}
			catch
			{
				// the help page is optional
			}
		}

		private void SetWebBrowser(GTAskUserMessage obj)
		{
			if (!_isInit)
				return;

			DispatcherHelper.CheckBeginInvokeOnUI(() =>
				{
					// Hands the browser to the dialog message and hides it.
					obj.WebBrowser = _browser;
					_browser.Visibility = Visibility.Collapsed;
				}
			);
		}

		private void ShowBrowser(GTCloseProgressDialogMessage obj)
		{
			if (!_isInit)
				return;

			DispatcherHelper.CheckBeginInvokeOnUI(() => _browser.Visibility = Visibility.Visible);
		}

		private void ShowHideBrowser(GTShowFlyout obj)
		{
			if (!_isInit)
				return;

			// A flyout being shown collapses the browser; Show false makes it visible again.
			DispatcherHelper.CheckBeginInvokeOnUI(() => _browser.Visibility = obj.Show ? Visibility.Collapsed : Visibility.Visible);
		}
	}
}
