/*
 * Pairs a grouped list of config groups with a property area whose editor depends on both the
 * chosen area key and the chosen group. Row clicks, list selection, group create/delete messages
 * and database reloads all end in LoadSubPage, which rebuilds the property area from the shared
 * fields _configGroup, _envId and _currentArea. Callers set those fields first, because
 * LoadSubPage reads them to choose and construct the editor. Deleting asks the user first and acts
 * only on an affirmative answer.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GARDENOR.Configurator.UI.Controls;
using GARDENOR.Configurator.UI.Controls.Dialogs;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.Shared.Messages;
using GARDENOR.Shared.ViewModel.Group;

using GARDENOR.ViewModel;

using MahApps.Metro.Controls.Dialogs;

using Microsoft.Win32;

using Shared.DB.Enums;

using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.Configurator.UI
{
	/// <inheritdoc />
	public partial class GTConfigGlobal : GTGenericBrowserPage
	{
		/// <summary>
		/// Used only by the Windchill area, to load the system environment record for _envId.
		/// </summary>
		private readonly IGTDataBase _db = GARDENOR.Shared.DB.GTDataBase.GetInstance();
		/// <summary>
		/// Switched between global and special-group mode so the offered areas suit the current
		/// group's type.
		/// </summary>
		private readonly GTConfigAreaViewModel _configArea;
		/// <summary>
		/// Area key last shown; kept across group changes so the same kind of editor opens for the
		/// newly chosen group.
		/// </summary>
		private string _currentArea;

		private IGTConfigGroup _configGroup;
		/// <summary>
		/// The value 1 disables the Delete button and, in OnConfigGroupTypeFocused, selects global
		/// mode unless the group is a unit.
		/// </summary>
		private long _envId = 1;

		public GTConfigGlobal()
		{
			InitializeComponent();

			_currentArea = "Config_Area_Client";

			Init(HelpBrowser);

			// Shows the client editor for environment 1 right away, without LoadSubPage, so no
			// group needs to be selected yet.
			GtPropArea.Children.Add(new GTStoolsClientControl(_envId, GTAccessGroupType.Standard));

			Messenger.Default.Register<GTConfigGroupChangedMessage>(this, GroupChanged);
			Messenger.Default.Register<GTDatabaseLoaded>(this, ReloadGroups);

			DeleteButton.IsEnabled = _envId != 1;
			_configArea = SimpleIoc.Default.GetInstance<GTConfigAreaViewModel>();
			_configArea.SwitchToGlobal();
			// Index 1 matches the client area held in _currentArea; the code sets the same index
			// whenever it falls back to the client editor.
			GtPropertyGroup.SelectedIndex = 1;

			// Groups rows by GroupingType and sorts them by SortPos, then GroupingType; the null
			// checks skip this when no view is available.
			CollectionView groupView = (CollectionView)CollectionViewSource.GetDefaultView(GtConfigGroup.ItemsSource);
			PropertyGroupDescription groupDescription = new("GroupingType");

			if (groupView?.GroupDescriptions != null)
			{
				groupView.GroupDescriptions.Clear();
				groupView.GroupDescriptions.Add(groupDescription);
				groupView.SortDescriptions.Clear();
				groupView.SortDescriptions.Add(new SortDescription("SortPos", ListSortDirection.Ascending));
				groupView.SortDescriptions.Add(new SortDescription("GroupingType", ListSortDirection.Ascending));
			}
		}

		private void CreateGroup(object sender, RoutedEventArgs routedEventArgs)
		{
			Messenger.Default.Send(new GTShowFlyout(GTShowFlyout.GTFlyoutPosition.Top, true, new GTCreateGroupView(), null));
		}

		private void DeleteGroup(object sender, RoutedEventArgs e)
		{
			object objRow = GtConfigGroup.SelectedItem;
			// Only GTConfigGroup rows can be deleted; any other selection returns silently.
			if (objRow is not GTConfigGroup group)
				return;

			//prevent from deleting global group
			if (group.ConfigType == GTConfigType.Global)
				return;

			// The group name goes along as an argument for the dialog text; the callback runs
			// after the user answers.
			Messenger.Default.Send(new GTAskUserMessage(
					"Group_Delete_Ask",
					"Group_Delete_Text",
					null,
					group.Name,
					MessageDialogStyle.AffirmativeAndNegative,
					ret =>
					{
						if (ret != MessageDialogResult.Affirmative)
							return;

						// Computer, user and unit groups each have their own delete call; any
						// other type returns before the selection is touched.
						switch (group.ConfigType)
						{
						case GTConfigType.Computer:
							GTDataBase.GetInstance().DeleteComputerGroup(group.Id);
							break;
						case GTConfigType.User:
							GTDataBase.GetInstance().DeleteUserGroup(group.Id);
							break;
						case GTConfigType.Unit:
							GTDataBase.GetInstance().DeleteUnit(group.Id);
							break;
						default:
							return;
						}

						// After deleting, the first row becomes current, the same area is reloaded
						// for it, and a change message is sent that this page also receives in
						// GroupChanged.
						GtConfigGroup.SelectedIndex = 0;

						_configGroup = (IGTConfigGroup)GtConfigGroup.Items[0];
						_envId = _configGroup.SystemEnvId;
						LoadSubPage(_currentArea);
						Messenger.Default.Send(new GTConfigGroupChangedMessage());

						// Delete stays disabled when the first row is the global group.
						if (GtConfigGroup.SelectedItem is GTConfigGroup { ConfigType: GTConfigType.Global })
							DeleteButton.IsEnabled = false;
					},
					GTAskUserMessage.YesNoDialogSettings)
			);
		}

		/// <summary>
		/// Without a NewGroup, the list is refetched and the row whose Id equals the current
		/// group's is reselected; First expects that Id to still be in the list.
		/// </summary>
		private void GroupChanged(GTConfigGroupChangedMessage obj)
		{
			(GtConfigGroup.ItemsSource as GTConfigGroupsViewModel)?.Fetch();

			if (obj.NewGroup == null)
				GtConfigGroup.SelectedItem = GtConfigGroup.Items.Cast<IGTConfigGroup>().First(x => x.Id == _configGroup.Id);
			else
				LoadNewItem(obj.NewGroup);
		}

		/// <summary>
		/// Comparing by Id means that selecting a row for the group that is already current does
		/// not rebuild the area.
		/// </summary>
		private void GtConfigGroup_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (GtConfigGroup.SelectedItem == null)
				return;

			if ((GtConfigGroup.SelectedItem as IGTConfigGroup)?.Id == _configGroup?.Id)
				return;

			_configGroup = GtConfigGroup.SelectedItem as IGTConfigGroup;
			// A selection that is not an IGTConfigGroup gives -1; LoadSubPage then falls back to
			// the first row and resets _envId from it.
			_envId = _configGroup?.SystemEnvId ?? -1;
			LoadSubPage(_currentArea);
		}

		/// <summary>
		/// On database reload, keeps the current group or, when there is none, takes the first row;
		/// an empty list leaves everything unchanged.
		/// </summary>
		private void LoadExistingItem()
		{
			(GtConfigGroup.ItemsSource as GTConfigGroupsViewModel)?.Fetch();

			if (GtConfigGroup.Items.Count == 0)
				return;

			_configGroup ??= (IGTConfigGroup)GtConfigGroup.Items[0];
			_envId = _configGroup.SystemEnvId;
			LoadSubPage(_currentArea);
			// This selection fires SelectionChanged, but the Id check there stops a second
			// rebuild.
			GtConfigGroup.SelectedItem = _configGroup;
		}

		private void LoadNewItem(IGTConfigGroup newGroup)
		{
			(GtConfigGroup.ItemsSource as GTConfigGroupsViewModel)?.Fetch();

			ItemCollection items = GtConfigGroup.Items;

			// Each row sharing the new group's SystemEnvId is selected in turn, so the last match
			// stays selected; each selection may rebuild the area before newGroup replaces it
			// below.
			foreach (IGTConfigGroup existing in items.Cast<IGTConfigGroup>().Where(g => g.SystemEnvId == newGroup.SystemEnvId))
			{
				GtConfigGroup.SelectedItem = existing;
			}

			_configGroup = newGroup;
			_envId = _configGroup.SystemEnvId;
			LoadSubPage(_currentArea);
		}
		/// <summary>
		/// Clears the property area and fills it for _configGroup, falling back to the first row
		/// when no group is set. Example: the key Config_Area_Detail with a global group shows the
		/// client editor and moves the area list to index 1.
		/// </summary>
		private void LoadSubPage(string configAreaKey)
		{
			// Returns before anything is recorded, not even the area key, when the property area
			// does not exist yet.
			if (GtPropArea == null)
				return;

			_currentArea = configAreaKey;

			GtPropArea.Children.Clear();

			if (_configGroup == null)
			{
				// GetItemAt(0) expects the list to hold at least one group.
				_configGroup = (IGTConfigGroup)GtConfigGroup.Items.GetItemAt(0);
				_envId = _configGroup.SystemEnvId;
			}

			if (_configGroup.ConfigType == GTConfigType.Global)
				_configArea.SwitchToGlobal();
			else
				_configArea.SwitchToSpecialGroup();

			//Switch to Client Editor when Detail is selected but a global system event was chosen. Detail editor is not supported for global system env.
			if (configAreaKey == "Config_Area_Detail" && _configGroup.ConfigType == GTConfigType.Global)
			{
				_currentArea = "Config_Area_Client";
				GtPropertyGroup.SelectedIndex = 1;
			}

			switch (_currentArea)
			{
			case "Config_Area_Detail":
				// Units get the unit grid; other non-global groups get the details control.
				if (_configGroup.ConfigType == GTConfigType.Unit)
					GtPropArea.Children.Add(new GTUnitGrid(_configGroup));
				else
					GtPropArea.Children.Add(new GTConfigGroupDetailsControl(_configGroup));
				break;

			case "Config_Area_Net":
				// Two network editors for the same environment, differing only in the boolean
				// argument.
				GtPropArea.Children.Add(new GTNetworkControl(_envId, false, _configGroup.AccessGroupType));
				GtPropArea.Children.Add(new GTNetworkControl(_envId, true, _configGroup.AccessGroupType));
				break;
			case "Config_Area_MultiUnit":
				// The org chart replaces the viewer, and the early return keeps the visibility
				// reset at the end from undoing that.
				OrgChart.Children.Clear();
				OrgChart.Children.Add(new GTMultiUnitTreeControl());

				Viewer.Visibility = Visibility.Collapsed;
				OrgChart.Visibility = Visibility.Visible;
				return;
			case "Config_Area_Client":
				GtPropArea.Children.Add(new GTStoolsClientControl(_envId, _configGroup.AccessGroupType));
				break;
			case "Config_Area_EnvAdd":
				GtPropArea.Children.Add(new GTEnvSettingsControl(_envId));
				break;
			case "Config_Area_Creo":
				GtPropArea.Children.Add(new GTCreoControl(_envId, _configGroup.AccessGroupType));
				break;
			case "Config_Area_Wt":
				// The Windchill view model is built from the system environment record that _db
				// loads for _envId.
				GtPropArea.Children.Add(new GTWindchillControl(new GTWindchillViewModel<GTTblSystemEnvDto>(_db.GetSystemEnv(_envId))));
				break;
			case "Config_Area_GARDENORLicServer":
				// update id of the control so if user changes group when he's on this page content is refreshed for added group id
				GtPropArea.Children.Add(new GARDENORLicServerControl(_envId));
				break;
			case "Config_Area_Sync":
				GtPropArea.Children.Add(new GTSyncServerControl(_envId));
				break;
			}

			// Every area except multi-unit shows the viewer again and hides the org chart; an
			// unknown key leaves the area empty.
			Viewer.Visibility = Visibility.Visible;
			OrgChart.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Makes the clicked row current without changing the list selection. Units or environments
		/// other than 1 switch to special mode, moving license server and multi-unit areas to
		/// detail; otherwise global mode moves detail to client. Example: license server open, unit
		/// clicked → GTUnitGrid.
		/// </summary>
		private void OnConfigGroupTypeFocused(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (sender is not ContentControl cc)
				return;

			// The cast expects the row's DataContext to be a GTConfigGroup.
			GTConfigGroup row = (GTConfigGroup)cc.DataContext;
			_configGroup = row;
			_envId = _configGroup.SystemEnvId;

			if (_configGroup.ConfigType == GTConfigType.Unit || _envId != 1)
			{
				_configArea.SwitchToSpecialGroup();
				if (_currentArea == "Config_Area_GARDENORLicServer" || _currentArea == "Config_Area_MultiUnit")
				{
					_currentArea = "Config_Area_Detail";
					GtPropertyGroup.SelectedIndex = 0;
				}
			}
			else
			{
				_configArea.SwitchToGlobal();
				if (_currentArea == "Config_Area_Detail")
				{
					_currentArea = "Config_Area_Client";
					GtPropertyGroup.SelectedIndex = 1;
				}
			}

			LoadSubPage(_currentArea);
			DeleteButton.IsEnabled = _envId != 1;
		}

		//Area changed
		private void OnProjectFocused(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Loads the clicked area's key through the UI dispatcher; the cast expects a
			// GTConfigArea DataContext.
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
				{
					if (sender is not ContentControl cc)
						return;

					GTConfigArea row = (GTConfigArea)cc.DataContext;
					LoadSubPage(row.Key);
				}
			);
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			// Disposes the help browser through the base class.
			Dispose(true);
		}

		private void ReloadGroups(GTDatabaseLoaded obj)
		{
			LoadExistingItem();
		}


	}
}
