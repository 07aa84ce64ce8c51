/*
 * Code-behind for a PSF key editing view. It loads the view model's data on construction and
 * announces its help page. Both the save button and a lock change store the edited name, comment
 * and key name.
 */
using System;
using System.Windows.Controls;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Ressources
{
	/// <summary>
	/// Interkaction logic for GTCreoPsfKeysView.xaml
	/// </summary>
	public partial class GTCreoPsfKeysView : UserControl
	{
		public GTCreoPsfKeysView()
		{
			InitializeComponent();

			(DataContext as GTCreoPsfKeysViewModel)?.FetchData();
			Messenger.Default.Send(new GTHelpBrowseMessage("res_psf.html"));
		}

		/// <summary>
		/// A lock change saves immediately, using the same path as the save button.
		/// </summary>
		private void ChangeLock(object sender, EventArgs e)
		{
			Save();
		}

		private void Save(object sender, System.Windows.RoutedEventArgs e)
		{
			Save();
		}

		/// <summary>
		/// Copies the three text boxes into CurrentPsf, then calls UpdateCreoPsfFile. Nothing
		/// happens if DataContext is another type, and exceptions from the copy or the update are
		/// swallowed without feedback.
		/// </summary>
		private void Save()
		{
			var viewModel = DataContext as GTCreoPsfKeysViewModel;
			if (viewModel == null) return;

			try
			{
				viewModel.CurrentPsf.DisplayName = GroupName.Text;
				viewModel.CurrentPsf.Comment = Comment.Text;
				viewModel.CurrentPsf.PsfKeyName = KeyName.Text;
				GTDataBase.GetInstance().UpdateCreoPsfFile(viewModel.CurrentPsf);
			}
			catch
			{
				// ignored
			}
		}
	}
}
