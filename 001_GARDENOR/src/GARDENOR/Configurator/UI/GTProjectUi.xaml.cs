/*
 * Code-behind for the project configuration view: the constructor fills the group list with one
 * group per GTCreoAppId value plus an "Apps" free-style group, sorts it by Pos then Name, and
 * selects the first entry. Choosing a group reloads that group's projects through the
 * GTFilteredProjects view model, and choosing a project shows its ConfigArea. Copy and delete work
 * through the group's creator or the database, then broadcast GTProjectChangedMessage, which this
 * view handles itself by reloading and refreshing. The messenger handlers registered in the
 * constructor are unregistered on unload, together with disposal of the view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp;
using GARDENOR.Shared.DApp.FreeStyle;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.ViewModel;
using MahApps.Metro.Controls.Dialogs;
using Shared.DApp.Generic;
using Api.Enums.SUT;
using Shared.Messages;
using GTGroupViewModel = GARDENOR.ViewModel.GTGroupViewModel;


namespace GARDENOR.Configurator.UI
{
    public partial class GTProjectUi
    {
        /// <summary>
        /// Project whose ConfigArea is shown; copy and delete act on it, and its key is used to
        /// find it again when the list is rebuilt.
        /// </summary>
        private IGTGenericProject _currentSelectedProject;
        /// <summary>
        /// Group name passed to GetProjectsForGroup; set to "" when no group is selected.
        /// </summary>
        private string _selectedGroup;
        /// <summary>
        /// Set after the first load installs the project sort descriptions, so later loads only
        /// refresh the view and do not rebuild the sort.
        /// </summary>
        private bool _sortIsInit;
        private readonly GTGroupViewModel _groups = new GTGroupViewModel();

        public GTProjectUi()
        {
            InitializeComponent();

            Init(HelpBrowser);

            Messenger.Default.Register<GTProjectChangedMessage>(this, LoadProjects);
            Messenger.Default.Register<GTSortChangedMessage>(this, RefreshView);

            GtGroups.ItemsSource = _groups;
            GTFilteredProjects projectsViewModel = new GTFilteredProjects();
            GtProjectGrid.DataContext = projectsViewModel;
            FilterBox.DataContext = projectsViewModel;

            // Sorting the default view of _groups means the visible order, and therefore index 0
            // below, follows Pos and Name rather than insertion order.
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(GtGroups.ItemsSource);
            view.SortDescriptions.Add(new SortDescription("Pos", ListSortDirection.Ascending));
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            Array values = Enum.GetValues(typeof(GTCreoAppId));
            foreach (GTCreoAppId value in values)
            {
                _groups.Add(
                    new GTProjectGroup(
                        global::Shared.Enums.GTEnumHelperUtil.GetStringAttribute(value),
                        (int)value,
                        true,
                        value.GetProjectCreator(),
                        global::Shared.DB.DTO.GTGroupType.Project));
            }

            _groups.Add(new GTProjectGroup("Apps", 10, true, new GTFreeStyleProjectCreator(), global::Shared.DB.DTO.GTGroupType.Project));

            // Recording the name here lets the first LoadProjects call query the right group even
            // before any group selection event has run.
            if (GtGroups.Items.Count > 0)
            {
                GtGroups.SelectedIndex = 0;
                _selectedGroup = ((GTProjectGroup)(GtGroups.SelectedItem)).Name;
            }
        }

        private void CopyProjectAction(object sender, RoutedEventArgs e)
        {
            GTProjectGroup selGroup = GtGroups.SelectedItem as GTProjectGroup;
            // A Creo project is re-read by GetProjectById, any other project by
            // GetFreeStyleProjectById, and the copy is made by the selected group's creator; with
            // no group selected, newProject is null.
            IGTGenericProject newProject = _currentSelectedProject is GTCreoProject
                ? selGroup?.Creator.Copy(GTDataBase.GetInstance().GetProjectById(_currentSelectedProject.GetKey()))
                : selGroup?.Creator.Copy(GTDataBase.GetInstance().GetFreeStyleProjectById(_currentSelectedProject.GetKey()));

            // Send runs the reload first, which resets _currentSelectedProject from the list; the
            // assignment after it then makes the copy the current project and the selected one.
            Messenger.Default.Send(default(GTProjectChangedMessage));
            _currentSelectedProject = newProject;

            GtProjectList.SelectedItem = (newProject);
        }

        private void CreateNewProjectAction(object sender, RoutedEventArgs e)
        {
            GTProjectGroup selGroup = GtGroups.SelectedItem as GTProjectGroup;
            selGroup?.Creator.CreateNew(selGroup);
        }

        private void DeleteProjectAction(object sender, RoutedEventArgs e)
        {
            // Nothing is deleted until the dialog callback returns Affirmative; the project type
            // picks the database table, the registry entry is dropped as well, and the changed
            // message rebuilds the list.
            Messenger.Default.Send(new GTAskUserMessage("Delete_Project", "Delete_Project_Permanent", null, _currentSelectedProject.DisplayName, MessageDialogStyle.AffirmativeAndNegative, ret =>
            {
                if (ret == MessageDialogResult.Affirmative)
                {
                    if (_currentSelectedProject is GTCreoProject)
                    {
                        GTDataBase.GetInstance().DeleteProjectById(_currentSelectedProject.GetKey());

                        // remove from cache
                        SimpleIoc.Default.GetInstance<GTProjectRegistry>().RemoveId(_currentSelectedProject);
                    }
                    else
                    {
                        GTDataBase.GetInstance().DeleteFreeStyleProjectById(_currentSelectedProject.GetKey());

                        // remove from cache
                        SimpleIoc.Default.GetInstance<GTProjectRegistry>().RemoveId(_currentSelectedProject);
                    }

                    Messenger.Default.Send(default(GTProjectChangedMessage));
                }
            }, GTAskUserMessage.YesNoDialogSettings));
        }

        private void GTProjectUi_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unregistering the same handlers that the constructor registered stops this control
            // from receiving messages after it leaves the tree.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Messenger.Default.Unregister<GTProjectChangedMessage>(this, LoadProjects);
                Messenger.Default.Unregister<GTSortChangedMessage>(this, RefreshView);
                (GtProjectList.DataContext as GTFilteredProjects)?.Dispose();
                Dispose(true);
            });
        }

        private void LoadProjectData()
        {
            // A null current project clears the config area.
            GtConfigArea.Content = _currentSelectedProject?.ConfigArea;
        }

        private void LoadProjects(GTProjectChangedMessage obj)
        {
            LoadProjects();
            RefreshView();
        }

        /// <summary>
        /// Clears the config area, reloads the selected group's projects into AllProjects, rebinds
        /// the list, selects the first item if nothing is selected, and shows that project's
        /// settings.
        /// </summary>
        private void LoadProjects()
        {
            GtConfigArea.Content = null;

            (GtProjectList.DataContext as GTFilteredProjects)?.GetProjectsForGroup(_selectedGroup);

            GtProjectList.ItemsSource = (GtProjectList.DataContext as GTFilteredProjects)?.AllProjects;

            if (GtProjectList.SelectedIndex == -1)
                GtProjectList.SelectedIndex = 0;

            // Without a view model or projects, the method stops here and _currentSelectedProject
            // keeps its previous value.
            if (GtProjectList.ItemsSource == null)
                return;

            _currentSelectedProject = (IGTGenericProject)GtProjectList.SelectedItem;
            LoadProjectData();

            // The sort descriptions stay on the default view, so only the first pass installs
            // them; every later pass just refreshes.
            if (_sortIsInit)
            {
                CollectionViewSource.GetDefaultView(GtProjectList.ItemsSource).Refresh();
            }
            else
            {
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(GtProjectList.ItemsSource);
                // Clearing first keeps PrjSortDescriptions the only sort keys, in their listed
                // order.
                view.SortDescriptions.Clear();

                foreach (SortDescription sort in GTProjectSortingHelper.PrjSortDescriptions)
                {
                    view.SortDescriptions.Add(sort);
                }

                _sortIsInit = true;
                RefreshView();
            }
        }

        private void OnGroupFocused(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // A missing or cleared group selection gives "", and the config area is emptied
                // before the reload.
                _selectedGroup = ((GtGroups.SelectedItem as GTProjectGroup)?.Name) ?? "";
                GtConfigArea.Content = null;

                LoadProjects();
                RefreshView();
            });
        }

        private void OnProjectSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // this is called when the list getting emptied we dont want this
                if (_currentSelectedProject != null && e.AddedItems.Count == 0)
                {
                    // When the current project is found again by key, it is reselected and the
                    // change is ignored; otherwise control falls through to
                    // SetCurrentSelectedItem.
                    ItemCollection itemCollection = (e.OriginalSource as System.Windows.Controls.ListView)?.Items;
                    if (itemCollection != null && SearchSelectedItem(itemCollection))
                        return;
                }

                SetCurrentSelectedItem(e);
            });
        }

        private void RefreshView(GTSortChangedMessage obj)
        {
            RefreshView();
        }

        private void RefreshView()
        {
            CollectionViewSource.GetDefaultView(GtProjectList.ItemsSource)?.Refresh();
        }

        /// <summary>
        /// Only an Affirmative answer broadcasts GTResetProjectSort; this view sends it but does
        /// not handle it.
        /// </summary>
        private void Resort(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new GTAskUserMessage("Ask_Sorting_Projects_Title", "Ask_Sorting_Projects_Msg", MessageDialogStyle.AffirmativeAndNegative, result =>
            {
                if (result == MessageDialogResult.Affirmative)
                {
                    Messenger.Default.Send(default(GTResetProjectSort));
                }
            }, GTAskUserMessage.YesNoDialogSettings));
        }

        private bool SearchSelectedItem(IEnumerable itemCollection)
        {
            bool found;
            object tmp;
            try
            {
                // First throws when no item has a matching key, and the catch turns that into
                // false.
                tmp = itemCollection.Cast<object>().First(item => (item as IGTGenericProject)?.GetKey() == _currentSelectedProject.GetKey());
                GtProjectList.SelectedItem = tmp;
                found = true;
            }
            catch
            {
                found = false;
            }

            return found;
        }

        private void SetCurrentSelectedItem(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A real deselection of the previous project reloads the group's list before the new
            // selection is read.
            if (_currentSelectedProject != null)
                if (e.RemovedItems.Count > 0)
                    LoadProjects();

            // On an empty list the current project and config area are left unchanged.
            if (GtProjectList.Items.Count > 0)
            {
                _currentSelectedProject = GtProjectList.SelectedItem as IGTGenericProject;
                LoadProjectData();
                RefreshView();
            }
        }
    }
}
