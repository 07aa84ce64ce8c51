/*
 * Code-behind for a license server editing view. It loads the view model's data on construction
 * and announces its help page. Both the save button and a lock change write the edited fields back
 * to the database.
 */
using System;
using System.Windows;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Ressources
{
	/// <summary>
	///     Interkaction logic for GTCreoLicServerView.xaml
	/// </summary>
	public partial class GTCreoLicServerView
	{
		public GTCreoLicServerView()
		{
			InitializeComponent();

			(DataContext as GTCreoLicServerViewModel)?.FetchData();
			Messenger.Default.Send(new GTHelpBrowseMessage("res_creolic.html"));
		}

		/// <summary>
		/// A lock change saves immediately, using the same path as the save button.
		/// </summary>
		private void ChangeLock(object sender, EventArgs e)
		{
			Save();
		}

		private void Save(object sender, RoutedEventArgs e)
		{
			Save();
		}

		/// <summary>
		/// Copies the name, comment and server text boxes into CurrentLicServer, then calls
		/// UpdateCreoLicServer. Nothing happens if DataContext is another type. Any exception from
		/// the copy or the update is swallowed, so a failed save gives no feedback.
		/// </summary>
		private void Save()
		{
			var viewModel = DataContext as GTCreoLicServerViewModel;
			if (viewModel == null) return;

			try
			{
				viewModel.CurrentLicServer.DisplayName = GroupName.Text;
				viewModel.CurrentLicServer.Comment = Comment.Text;
				viewModel.CurrentLicServer.CreoLicServer = KeyName.Text;
				GTDataBase.GetInstance().UpdateCreoLicServer(viewModel.CurrentLicServer);
			}
			catch 
			{
				// ignored
			}
		}
	}
}
