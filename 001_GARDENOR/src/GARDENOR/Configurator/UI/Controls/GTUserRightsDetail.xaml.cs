/*
 * Code-behind for a control that lists right groups, lets the user select, create or delete one,
 * and shows the selected group's rights and access-group usage. The constructor fetches the
 * groups, sorts them by name and selects the first. Every selection change goes through
 * ChangeSelection, then UpdateDataSources or FetchRights, and ends in AfterPropertyChanged, which
 * rebuilds the tab contents on the UI thread. All handlers share _selectedGroup and move its
 * IsShown flag from one group to the next.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;
using GARDENOR.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Shared.Extensions;
using Shared.Messages;

namespace GARDENOR.Configurator.UI.Controls
{
	public partial class GTUserRightsDetail
	{
		/// <summary>
		/// Set only through ChangeSelection; FetchRights, RefreshView, DeleteGroup and
		/// ColorChangedTxt all dereference it.
		/// </summary>
		private GTRightGroupsDto _selectedGroup;

		public GTUserRightsDetail()
		{
			InitializeComponent();

			// The direct cast requires the XAML to bind Group's ItemsSource to a
			// GTRightGroupViewModel; Fetch fills it before the view is sorted.
			var groupViewModel = (GTRightGroupViewModel)Group.ItemsSource;
			groupViewModel.Fetch();

			// Sorting the default view makes the list show groups ascending by name, whatever
			// order Fetch returned them in.
			var view = (CollectionView)CollectionViewSource.GetDefaultView(Group.ItemsSource);
			view.SortDescriptions.Clear();
			view.SortDescriptions.Add(new System.ComponentModel.SortDescription("TxtRightGroupName", System.ComponentModel.ListSortDirection.Ascending));

			// With no groups, construction stops here: nothing is selected, no help message is
			// sent and refresh messages are not registered.
			if (groupViewModel.Count <= 0) return;
			ChangeSelection(groupViewModel.First());
			UpdateDataSources();

			Messenger.Default.Send(new GTHelpBrowseMessage("rights_functionaccess.html"));


			if (AccessGroup.DataContext is GTAccessGroupUsageViewModel)
			{
				Messenger.Default.Register<GTRefreshViewMessage>(this, RefreshView);
				AfterPropertyChanged();
			}
		}

		/// <summary>
		/// Creates new LDAP, user and computer child controls for the loaded access group's id on
		/// each call. It leaves the tabs untouched while no access group is loaded.
		/// </summary>
		private void AfterPropertyChanged()
		{
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
			{
				if (!(AccessGroup.DataContext is GTAccessGroupUsageViewModel model)) return;
				if (model.AccessGroup == null) return;
				if ((Tabs == null)) return;
				Tabs.Visibility = Visibility.Visible;
				if (LDAP != null)
				{
					LDAP.Content = new GTLdapMemberControl(model.AccessGroup.IntId, false);
				}
				if (DatagridUser != null)
				{
					DatagridUser.Content = new GTNamedUserGrid(model.AccessGroup.IntId, false);
				}
				if (DatagridComputer != null)
				{
					DatagridComputer.Content = new GTNamedComputerGrid(model.AccessGroup.IntId, false);
				}
			});
		}

		/// <summary>
		/// Any exception while clearing the old group's flag is swallowed, so the new selection is
		/// still applied. currentGroup must be non-null.
		/// </summary>
		private void ChangeSelection(GTRightGroupsDto currentGroup)
		{
			try
			{
				if (_selectedGroup != null) _selectedGroup.IsShown = false;
			}
			catch
			{
				// ignored
			}

			_selectedGroup = currentGroup;
			_selectedGroup.IsShown = true;
			// Delete stays disabled for group ids up to 2; id 3 enables it.
			DeleteBtn.IsEnabled = _selectedGroup.IntRightGroupId > 2;
			AfterPropertyChanged();
		}

		/// <summary>
		/// The stored value is trimmed and compared case-insensitively, so a stored " #FF00FF00 "
		/// against typed "#ff00ff00" writes nothing. If the comparison throws, for example on a
		/// null path, the fixed value #FF000000 is written.
		/// </summary>
		private void ColorChangedTxt(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!string.Equals(_selectedGroup.TxtPathToImg.Trim(), ColorTxt.Text, StringComparison.CurrentCultureIgnoreCase))
					_selectedGroup.TxtPathToImg = ColorTxt.Text;
			}
			catch
			{
				_selectedGroup.TxtPathToImg = $"#FF000000";
			}
		}

		private void CreateGroup(object sender, RoutedEventArgs e)
		{
			ChangeSelection(((GTRightGroupViewModel)Group.ItemsSource).CreateGroup());
			UpdateDataSources();
		}

		/// <summary>
		/// Deletion runs only in the callback after an affirmative answer. The list is then
		/// refetched and the first remaining group selected. If no group is left, _selectedGroup
		/// still holds the deleted one.
		/// </summary>
		private void DeleteGroup(object sender, RoutedEventArgs e)
		{
			Messenger.Default.Send(new GTAskUserMessage($"Delete_Rightgroup", "Delete_Rightgroup_Permanent", null,
				_selectedGroup.TxtRightGroupName, MessageDialogStyle.AffirmativeAndNegative,
				(ret) =>
				{
					if (ret != MessageDialogResult.Affirmative)
						return;

					GTRightGroupViewModel.DeleteGroup(_selectedGroup.IntRightGroupId);

					var groupList = (GTRightGroupViewModel) Group.ItemsSource;
					groupList.Fetch();

					if (groupList.Count <= 0) return;
					ChangeSelection(groupList.First());
					UpdateDataSources();
				}, GTAskUserMessage.YesNoDialogSettings));
		}

		/// <summary>
		/// Usage data loads only when AccessGroup's context is the usage view model. Rights'
		/// context must be a GTRightRightGroupViewModel, or the cast throws.
		/// </summary>
		private void FetchRights()
		{
			DispatcherHelper.CheckBeginInvokeOnUI(() =>
			{
				if (AccessGroup.DataContext is GTAccessGroupUsageViewModel accessUsage)
					accessUsage.FetchData(_selectedGroup.IntRightGroupId, GTAccessGroupType.UserRights);
				((GTRightRightGroupViewModel)Rights.DataContext).Fetch(_selectedGroup.IntRightGroupId);
				AfterPropertyChanged();
			});
		}

		/// <summary>
		///     Is called when a rightgroup is selected and the corresponding values for the rightgroup
		///     should be updated (with a fetch)
		/// </summary>
		private void OnRightGroupTypeFocused(object sender, MouseButtonEventArgs e)
		{
			// Senders that are not ContentControls are ignored; the DataContext cast assumes a
			// group DTO.
			if (!(sender is ContentControl content)) return;
			var group = (GTRightGroupsDto)content.DataContext;
			ChangeSelection(group);
			GroupNameContent.DataContext = _selectedGroup;
			FetchRights();
		}

		/// <summary>
		/// Restores the selection after the view refresh by matching IntRightGroupId rather than by
		/// reference.
		/// </summary>
		private void RefreshView(GTRefreshViewMessage obj)
		{
			CollectionViewSource.GetDefaultView(Group.ItemsSource)?.Refresh();

			foreach ( var item in Group.ItemsSource)
			{
				if ( !(item is GTRightGroupsDto c) ) continue;
				if (c.IntRightGroupId == _selectedGroup.IntRightGroupId)
					Group.SelectedItem = c;
			}
		}

		private void SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			AfterPropertyChanged();
		}

		/// <summary>
		/// Sets the list selection first, then the name panel's context, then fetches the rights
		/// for the same group.
		/// </summary>
		private void UpdateDataSources()
		{
			Group.SelectedItem = _selectedGroup;
			GroupNameContent.DataContext = _selectedGroup;
			FetchRights();
		}
	}
}
