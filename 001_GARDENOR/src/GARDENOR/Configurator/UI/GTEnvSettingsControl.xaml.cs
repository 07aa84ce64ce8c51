/*
 * Edits additional settings rows for one system environment: the constructor loads them by id, and
 * each row's buttons delete or save through the view model.
 */
using System.Windows;
using System.Windows.Controls;
using Shared.Extensions;


using GalaSoft.MvvmLight.Messaging;

using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;

using Shared.Messages;

namespace GARDENOR.Configurator.UI
{
	public partial class GTEnvSettingsControl
	{
		public GTEnvSettingsControl(long id)
		{
			InitializeComponent();

			(DataContext as GTEnvSettingsViewModel)?.FetchData(id);

			Messenger.Default.Send(new GTHelpBrowseMessage("config_variables.html"));
		}

		private void Delete(object sender, RoutedEventArgs e)
		{
			// A Tag of "0" is ignored; any other Tag must parse as an int.
			if (sender is Button { Tag: not null } control && control.Tag.ToString() != "0")
			{
				(DataContext as GTEnvSettingsViewModel)?.OnDelete(int.Parse(control.Tag.ToString()));
			}
		}

		private void Save(object sender, RoutedEventArgs e)
		{
			// RoutedEventArgs e.Handled ignored, since user could press save and leave control in a second
			if (sender is Control { DataContext: GTTblSystemEnvAddDto row })
			{
				// Empty name with id 0 does nothing; an empty name on an existing id deletes it;
				// otherwise it saves, so id 0 with a name calls OnSave(0, ...).
				if (row.TxtParam.IsEmpty() && row.IntSystemEnvAddId == 0)
					return;

				if (row.TxtParam.IsEmpty())
				{
					(DataContext as GTEnvSettingsViewModel)?.OnDelete(row.IntSystemEnvAddId);
				}
				else
				{
					(DataContext as GTEnvSettingsViewModel)?.OnSave(row.IntSystemEnvAddId, row.TxtParam, row.TxtParamValue);
				}
			}
		}
	}
}
