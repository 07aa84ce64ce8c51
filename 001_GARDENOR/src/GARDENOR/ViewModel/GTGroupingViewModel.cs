/*
 * Keeps three things: the list of unlocked project groupings shown in the app, the selected
 * grouping, and an index from each grouping id to its project associations. Reset reloads
 * everything from the database on the UI thread and restores the previous selection by id.
 * Changing the selection broadcasts GTGroupingSelectionChanged through the MvvmLight messenger.
 * Other members add projects to standard groupings, check whether a project belongs to a grouping,
 * and mark groupings visible; marking visible sends GTProjectGroupingChanged.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.Shared.DB;
using Shared.DB.Model;
using Shared.Enums;
using Shared.Messages;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTGroupingViewModel : GTBindableBaseNoValidation
    {
        public ObservableCollection<GTProjectGroupingDto> ProjectGrouping
        {
            get { return _projectGrouping; }
            set { SetProperty(ref _projectGrouping, value); }
        }

        public GTProjectGroupingDto SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                SetProperty(ref _selectedGroup, value);

                // Null selections are not announced, so listeners keep their last grouping id when
                // the list is emptied.
                if (value != null)
                {
                    Messenger.Default.Send(new GTGroupingSelectionChanged(value.IntId));
                }
            }
        }

        public GTGroupingViewModel()
        {
            _projectInGrouping = new ConcurrentDictionary<long, ConcurrentBag<GTTblCustomProjectGroupAssociationDto>>();

            ProjectGrouping = new ObservableCollection<GTProjectGroupingDto>();

            Reset();
        }

        public void AddProjectToStandardGroup(long pId, GTProjectGrouping grouping, GTProjectType pType)
        {
            try
            {
                var group = ProjectGrouping.First(x => x.GroupType == grouping);
                // Groupings loaded by Reset are all unlocked, so for those groupings this sets
                // ShowInApp to true.
                group.ShowInApp = !group.Locked;
                // The project is added only if the grouping has a bag and no entry with the same
                // project id, whatever that entry's type. Any exception, such as no grouping of
                // that type existing, is swallowed.
                if (_projectInGrouping.ContainsKey(group.IntId) && _projectInGrouping[group.IntId].All(x => x.PrjId != pId))
                    _projectInGrouping[group.IntId].Add(new GTTblCustomProjectGroupAssociationDto {CpgId = group.IntId, PrjId = pId, PrjType = pType});
            }
            catch
            {
            }
        }

        public bool CheckProjectBelongsToGroup(long groupingId, long pId, int pType)
        {
            // Both the project id and the type must match; the enum is compared as its int value.
            return _projectInGrouping.ContainsKey(groupingId) && _projectInGrouping[groupingId].Any(x => x.PrjId == pId && (int)x.PrjType == pType);
        }

        public void Reset()
        {
            // CheckBeginInvokeOnUI runs the body at once on the UI thread and queues it otherwise.
            // A caller on another thread may therefore return before the lists are refilled.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var oldGroup = SelectedGroup;

                ProjectGrouping.Clear();
                _projectInGrouping.Clear();

                _projectGroupingAssoc = GTDataBase.GetInstance().GetProjectGroupingAssoc();
                
                // Locked groupings are left out. The rest are ordered by Pos, then GroupType, then
                // Name.
                foreach (var g in GTDataBase.GetInstance().GetProjectGrouping().Where(g => !g.Locked).OrderBy(x => x.Pos).ThenBy(x => x.GroupType).ThenBy(x => x.Name).ToList())
                {

                    if (!_projectInGrouping.ContainsKey(g.IntId)) GetProjectsForGroup(g);

                    ProjectGrouping.Add(g);

                }

                try
                {
                    // Restores the old selection by IntId. If that grouping is gone or the list is
                    // empty, First throws and the catch selects the first grouping or null.
                    SelectedGroup = oldGroup == null ? ProjectGrouping.First() : ProjectGrouping.First(x => x.IntId == oldGroup.IntId);
                }
                catch
                {
                    SelectedGroup = ProjectGrouping.Count > 0 ? ProjectGrouping.First() : null;
                }
            });

        }

        public void SetVisibilityForGroups(long prjId, GTProjectType prjProjectType, GTProjectGrouping grouping)
        {
            // Looks the project up in the association snapshot loaded by Reset, not in the
            // per-grouping bags, so projects added by AddProjectToStandardGroup are not seen here.
            // Every grouping linked to the project is set visible.
            foreach (var assoc in _projectGroupingAssoc.Where(x => x.PrjId == prjId && x.PrjType == prjProjectType).SelectMany(assoc => ProjectGrouping.Where(x => x.IntId == assoc.CpgId)))
            {
                assoc.ShowInApp = true;
            }

            try
            {
                // The standard grouping of the given type is set visible as well; if none exists,
                // the exception is ignored.
                GTProjectGroupingDto prjAssoc = _projectGrouping.First(x => x.GroupType == grouping);

                prjAssoc.ShowInApp = true;
            }
            catch
            {
            }

            Messenger.Default.Send(new GTProjectGroupingChanged());
        }

        private void GetProjectsForGroup(GTProjectGroupingDto g)
        {
            // Replaces any existing bag, so the grouping's entries come only from the current
            // snapshot.
            _projectInGrouping[g.IntId] = new ConcurrentBag<GTTblCustomProjectGroupAssociationDto>();
            
            foreach (var assoc in _projectGroupingAssoc.Where(x => x.CpgId == g.IntId))
            {
                _projectInGrouping[g.IntId].Add(assoc);
            }
        }

        private readonly ConcurrentDictionary<long, ConcurrentBag<GTTblCustomProjectGroupAssociationDto>> _projectInGrouping;
        private ObservableCollection<GTProjectGroupingDto> _projectGrouping;
        private List<GTTblCustomProjectGroupAssociationDto> _projectGroupingAssoc;
        private GTProjectGroupingDto _selectedGroup;
    }
}
