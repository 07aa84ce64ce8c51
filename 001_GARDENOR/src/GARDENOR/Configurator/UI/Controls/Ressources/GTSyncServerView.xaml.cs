/*
 * Code-behind for the sync server view. It announces its help page and fetches the view model's
 * data. When the main server has no path it locks satellite creation and the web API field. Saving
 * and the help hyperlink are handled here too.
 */
using System;
using System.Windows;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.UI.Generics;
using GARDENOR.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls.Ressources
{
	/// <summary>
	///     Interaction logic for GTSyncServerView.xaml
	/// </summary>
	public partial class GTSyncServerView
	{
		public GTSyncServerView()
		{
			InitializeComponent();
			Messenger.Default.Send(new GTHelpBrowseMessage("res_synchserver.html"));

			(DataContext as GTSyncServerResourceViewModel)?.FetchData();

			// A null path results if DataContext is another type, MainServer is null or TxtPath is
			// null. Only a non-null path, even an empty one, keeps the controls enabled.
			var sync = (DataContext as GTSyncServerResourceViewModel)?.MainServer;
			var path = sync?.TxtPath; 
			if (path != null) return;
			CreatSatServer.IsEnabled = false;
			webApi.IsReadOnly = true;
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			// Empty absolute URIs are skipped; any other URI string is passed to Process.Start.
			if (e.Uri.AbsoluteUri.IsEmpty()) return;
			System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
		}

		/// <summary>
		/// Satellite refresh is delegated to the view model and does nothing if DataContext is
		/// another type.
		/// </summary>
		private void RefreshSatellites(object sender, RoutedEventArgs e)
		{
			(DataContext as GTSyncServerResourceViewModel)?.UpdateSatellites();
		}

		/// <summary>
		/// Saves only when MainServer has a non-null TxtPath, the same condition that keeps the
		/// controls enabled in the constructor.
		/// </summary>
		private void Save(object sender, RoutedEventArgs e)
		{
			var server = (DataContext as GTSyncServerResourceViewModel)?.MainServer;
			var path = server?.TxtPath;
			if (path == null) return;
			GTDataBase.GetInstance().SaveSyncServer(server);
		}
	}
}
