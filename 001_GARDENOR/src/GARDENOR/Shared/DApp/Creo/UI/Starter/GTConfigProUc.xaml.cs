/*
 * User control that lists a config folder's entries through a GTConfigProUcDataContext.
 * Double-clicking an entry opens it, and double-clicking the folder opens the folder. The control
 * listens to the list's CollectionChanged event to hide the search area when the list is empty. It
 * unsubscribes on Unloaded or Dispose, so the model does not keep the control alive. Mouse-wheel
 * input over the inner list is forwarded to the nearest enclosing ScrollViewer.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Shared.Extensions;
using TextBlock = System.Windows.Controls.TextBlock;

#pragma warning disable 169

namespace GARDENOR.Shared.DApp.Creo.UI.Starter
{
	public partial class GTConfigProUc : IDisposable
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
		private readonly GTConfigProUcDataContext _context;

		private readonly GTConfigProViewModel _model;

		public GTConfigProUc(GTConfigProViewModel model, string title, bool canDisableConfig)
		{
			InitializeComponent();
			_model = model;
			_context = new GTConfigProUcDataContext(model, title);
			DataContext = _context;
			DisableConfig.Visibility = canDisableConfig ? Visibility.Visible : Visibility.Collapsed;
			// The visibility is updated only when the list changes, so it keeps its XAML value
			// until the first add or remove.
			_context.List.CollectionChanged += ChangeVisibility;
		}

		/// <summary>
		/// Walks up the visual tree starting at the child's parent, not the child itself, and
		/// returns the first FrameworkElement of type T. It returns null when the child is null,
		/// when nothing matches, or when any step throws.
		/// </summary>
		private static T FindParent<T>(DependencyObject child) where T : DependencyObject
		{
			try
			{
				if (child == null) return default;

				T foundParent = default;
				var parent = VisualTreeHelper.GetParent(child);
				do
				{
					if (parent is FrameworkElement)
					{
						var frameworkElement = (FrameworkElement) parent;
						if (frameworkElement is T)
						{
							foundParent = (T) parent;
							break;
						}
					}

					parent = VisualTreeHelper.GetParent(parent);
				} while (parent != null);

				return foundParent;
			}
			catch
			{
				return default;
			}
		}

		private void OpenFile(object sender, MouseButtonEventArgs e)
		{
			// Acts on double-clicks only. A single click stays unhandled and goes on to normal
			// selection.
			if (e.ClickCount != 2) return;

			var block = e.OriginalSource as TextBlock;
			if (block?.DataContext == null) return;

			try
			{
				// Opens the file directly first. If that throws, the file is opened in Notepad
				// with its path quoted, so paths with spaces survive. Both failures are only
				// logged at Debug level. A null Cpro passes empty text, which fails and falls
				// through to the Notepad attempt.
				Process.Start(((GTCproInfo)block.DataContext).Cpro ?? "");
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
				try
				{
					Process.Start("notepad.exe", "\"" + ((GTCproInfo)block.DataContext).Cpro + "\"");
				}
				catch (Exception inEx)
				{
					Logger.Debug(inEx);
				}
			}
			e.Handled = true;
		}

		private void OpenFolder(object sender, MouseButtonEventArgs e)
		{

			try
			{
				// Reads the folder from the model rather than from the data context. The sender
				// and event arguments are never read, which is why OpenFolderMd can pass nulls.
				Process.Start(_model.Folder ?? "");
			}
			catch (Exception ex)
			{
				Logger.Debug(ex);
			}

		}

		private void OpenFolderMd(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount != 2) return;
			OpenFolder(null, null);
		}

		private void SearchModeConfig_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			// The original event is marked handled so the inner list cannot swallow it. A fresh
			// MouseWheelEvent with the same delta is then raised on the outer ScrollViewer, so the
			// page scrolls instead.
			var ev = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
			{
				RoutedEvent = MouseWheelEvent,
				Source = e.Source
			};
			e.Handled = true;
			var x = FindParent<ScrollViewer>(this);
			x?.RaiseEvent(ev);
		}

		private void SearchModeConfigPros_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Clears the cell selection in the Cpros grid whenever the selection in the search
			// list changes, so the two lists never both show a selected entry.
			Cpros.UnselectAllCells();
		}

		private void GTConfigProUc_OnUnloaded(object sender, RoutedEventArgs e)
		{
			RemoveHandler();
		}

		private void RemoveHandler()
		{
			_context.List.CollectionChanged -= ChangeVisibility;
		}

		private void ChangeVisibility(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Collapses the search area when the list is empty and shows it otherwise.
			SearchModeConfig.Visibility = _context.List.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
		}

		/// <summary>
		/// Only managed cleanup is done, namely removing the CollectionChanged handler. Running it
		/// again after Unloaded has already removed the handler just leaves the handler off.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				RemoveHandler();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
