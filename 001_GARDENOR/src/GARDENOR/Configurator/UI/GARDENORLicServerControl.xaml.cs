/*
 * Shows license server settings for one system environment id: the constructor keeps the id,
 * points the help browser at its page, and has the view model fetch data now and again after each
 * database reload.
 */
using System.Windows.Controls;



using GalaSoft.MvvmLight.Messaging;

using GARDENOR.ViewModel;

using MahApps.Metro.Controls;

using Shared.Messages;

namespace GARDENOR.Configurator.UI
{
	/// <inheritdoc />
	public partial class GARDENORLicServerControl
	{
		private readonly long _id;

		public GARDENORLicServerControl(long id)
		{
			_id = id;
			InitializeComponent();

			Messenger.Default.Register<GTDatabaseLoaded>(this, FetchData);

			Messenger.Default.Send(new GTHelpBrowseMessage("config_gtslic.html"));

			FetchData();
		}

		private void FetchData(GTDatabaseLoaded obj = null)
		{
			(DataContext as GARDENORLicServerViewModel)?.FetchData(_id);
		}
	}
}
