/*
 * Shows the projects held by the shared GTProjectRegistry through a CollectionViewSource whose
 * filter decides which are visible. In admin mode a project passes when its group name equals
 * Filter; otherwise it passes by grouping id, with its hidden and error flags checked against the
 * _showHidden and system settings. Setting Filter, GroupingId or SearchString refreshes the view
 * at once. Dropping a project renumbers SortPos for every visible project and sends
 * GTSortChangedMessage. A GTResetProjectSort message renumbers them by name instead. Dispose
 * unhooks the filter handler on the UI thread.
 */
using Api.Enums.SUT;

using GARDENOR.Configurator.UI;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

using GongSolutions.Wpf.DragDrop;

using GARDENOR.Core;
using GARDENOR.ViewModel;

using Shared;
using Shared.AppStatus;
using Shared.DApp.Generic;
using Shared.Messages;
using Shared.ViewModel;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GARDENOR.Shared.ViewModel
{

    public class GTFilteredProjects : GTBindableBaseNoValidation, IDropTarget, IDisposable
    {

        #region properties

        /// <summary>
        /// Bindings and the Drop and reset logic enumerate this view, so they see the filtered and
        /// sorted projects, not the raw registry.
        /// </summary>
        public ICollectionView AllProjects => FilteredProjects.View;

        public string Filter
        {
            get => _filter;
            set
            {
                _filter = value;
                OnFilterChanged();
            }
        }

        public CollectionViewSource FilteredProjects { get; set; }

        public long GroupingId
        {
            get => _groupingId;
            set
            {
                _groupingId = value;
                OnFilterChanged();
            }
        }

        public string SearchString
        {
            get => _searchString;
            set
            {
                SetProperty(ref _searchString, value);
                AllProjects.Refresh();
            }
        }

        public IGTGenericProject SelectedProject
        {
            get => _selectedProject;
            set => SetProperty(ref _selectedProject, value);
        }

        #endregion

        private readonly GTGroupingViewModel _groupingViewModel;

        /// <summary>
        /// Resolved in the field initializer, which runs before the constructor body, so the
        /// constructor can already use it as the view source.
        /// </summary>
        private readonly GTProjectRegistry _projects = SimpleIoc.Default
                                                                .GetInstance<GTProjectRegistry>();

        private string        _filter;
        private long          _groupingId;
        private string        _searchString;
        private IGTGenericProject _selectedProject;
        /// <summary>
        /// Read by ApplyFilter on every refresh, so callers set it before the refresh that should
        /// use it.
        /// </summary>
        private bool          _showHidden;

        public GTFilteredProjects()
        {
            FilteredProjects = new CollectionViewSource {Source = _projects};
            FilteredProjects.Filter += ApplyFilter;
            _groupingViewModel = SimpleIoc.Default.GetInstance<GTGroupingViewModel>();
            Messenger.Default.Register<GTResetProjectSort>(this, ResetSortOrder);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        public void DragOver(IDropInfo dropInfo)
        {
            dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            dropInfo.Effects           = DragDropEffects.Move;
        }

        /// <inheritdoc />
        public void Drop(IDropInfo dropInfo)
        {
            if (!(dropInfo.Data is IGTGenericProject data)) return;
            // Removing the dragged item shifts every later item down by one, so a target after its
            // old position is reduced by one. For example, SortPos 1 dropped at InsertIndex 4
            // gives index 3. That lands it just before the item that was at 4.
            int index = dropInfo.InsertIndex > data.SortPos
                            ? dropInfo.InsertIndex - 1
                            : dropInfo.InsertIndex;

            List<IGTGenericProject> list = AllProjects.Cast<object>()
                                                    .Select(o => o as IGTGenericProject)
                                                    .ToList();
            list.Remove(data);

            // -1 arises only when InsertIndex is 0 and the item's SortPos is negative; such an
            // item goes to the front.
            if (index == -1)
            {
                list.Insert(0, data);
            }
            else if (index > list.Count)
            {
                list.Add(data);
            }
            else
            {
                list.Insert(index, data);
            }

            // One sortable instance is reused for all projects: each pass loads a project's record
            // by id and then sets its position.
            IGTIsSortable sortableViewModel = data.GetNewSortableViewModel();

            foreach (IGTGenericProject prj in AllProjects.Cast<object>()
                                                       .Select(prj => prj as IGTGenericProject))
            {
                // Positions come from the reordered list, so visible projects are numbered 0 to
                // n-1 in their new order.
                prj.SortPos = list.IndexOf(prj);
                sortableViewModel.FetchData(prj.Id);
                sortableViewModel.SortPos = prj.SortPos;
            }

            Messenger.Default.Send(new GTSortChangedMessage());
        }

        #region Protected methods

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) ReleaseUnmanagedResources();
        }

        #endregion

        public void GetProjectsForGroup(string text, bool showHidden = false)
        {
            _showHidden = showHidden;
            // _showHidden is set first because the Filter setter already refreshes the view and
            // the filter reads it.
            Filter      = text;
            FilteredProjects.View.Refresh();
        }

        public void GetProjectsForGroup(long groupingId, bool showHidden = false)
        {
            _showHidden = showHidden;
            GroupingId  = groupingId;

            // Only projects that pass the new filter get the grouping id stored as their
            // StarterGroupPos.
            foreach (IGTGenericProject prj in AllProjects.Cast<object>()
                                                       .Select(prj => prj as IGTGenericProject))
            {
                prj.StarterGroupPos = (int)groupingId;
            }
        }

        #region Private methods

        private void ApplyFilter(object sender, FilterEventArgs e)
        {
            IGTGenericProject prj = (IGTGenericProject) e.Item;

            // Admin mode ignores grouping id, hidden and error flags. With a null or shorter
            // SearchString no name check is made; three or more characters narrow by a
            // case-sensitive substring match.
            if (GTGlobals.AppStatus.Contains(GTAppStates.Admin))
            {
                e.Accepted = prj.GetGroup()?.Name == Filter;

                if (SearchString?.Length >= 3 && e.Accepted)
                    e.Accepted = prj.Name.Contains(SearchString);
            }
            else if (GTGlobals.SystemEnv.DisplayInvalidProjects == GTDisplayProjects.Yes && _showHidden)
            {
                e.Accepted = _groupingViewModel.CheckProjectBelongsToGroup(GroupingId, prj.Id, prj.ProjectType);
            }
            else if (GTGlobals.SystemEnv.DisplayInvalidProjects == GTDisplayProjects.Yes && !_showHidden)
            {
                e.Accepted = _groupingViewModel.CheckProjectBelongsToGroup(GroupingId, prj.Id, prj.ProjectType) && !prj.IsHidden;
            }
            else if (_showHidden)
            {
                e.Accepted = _groupingViewModel.CheckProjectBelongsToGroup(GroupingId, prj.Id, prj.ProjectType) && !prj.HasErrors;
            }
            else
            {
                e.Accepted = _groupingViewModel.CheckProjectBelongsToGroup(GroupingId, prj.Id, prj.ProjectType)
                             && !prj.HasErrors && !prj.IsHidden;
            }
        }

        private void OnFilterChanged()
        {
            FilteredProjects.View.Refresh();
        }

        private void ReleaseUnmanagedResources()
        {
            // CollectionViewSource belongs to the UI thread, so the handler is removed there. Any
            // exception from the removal is swallowed.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    FilteredProjects.Filter -= ApplyFilter;
                }
                catch { }
            });
        }

        private void ResetSortOrder(GTResetProjectSort obj)
        {
            AllProjects.SortDescriptions.Remove(GTProjectSortingHelper.ProjectSortDescriptions[0]);
            AllProjects.SortDescriptions.Remove(GTProjectSortingHelper.ProjectSortDescriptions[1]);
            int counter = 0;

            // Numbering follows PrjName, then DisplayName, no matter how the view is sorted. Each
            // project and its stored record get 0, 1, 2 and so on.
            foreach (IGTGenericProject prj in AllProjects.Cast<object>()
                                                       .Select(prj => prj as IGTGenericProject)
                                                       .OrderBy(x => x.PrjName)
                                                       .ThenBy(x => x.DisplayName))
            {
                IGTIsSortable sortableViewModel = prj.GetNewSortableViewModel();
                sortableViewModel.FetchData(prj.Id);
                sortableViewModel.SortPos = counter;
                prj.SortPos               = counter;
                counter++;
            }

            // DeferRefresh batches the clear and re-add of sort descriptions into one refresh when
            // the block ends.
            using (AllProjects.DeferRefresh())
            {
                AllProjects.SortDescriptions.Clear();

                foreach (SortDescription sort in GTProjectSortingHelper.PrjSortDescriptions)
                {
                    AllProjects.SortDescriptions.Add(sort);
                }
            }

            DispatcherHelper.CheckBeginInvokeOnUI(() => Messenger.Default.Send(new GTSortChangedMessage()));
        }

        #endregion

        #region Destructor

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
                                                         "CA1063:ImplementIDisposableCorrectly")]
        ~GTFilteredProjects()
        {
            // With false, Dispose does nothing, so the finalizer never touches the view.
            Dispose(false);
        }

        #endregion

    }

}
