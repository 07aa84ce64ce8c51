/*
 * Backs one combo box of units at a given level. Fetch loads the children of the ancestor unit
 * from the database, sorted by name, and keeps only those the user's group allows and that are not
 * locked. It preselects the item matching the globally current unit at that level, or else the
 * first one. Once Fetch has finished, every change of CurrentItem is reported to the callback with
 * this model's level.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Shared.DB.DTO;
using Shared.ViewModel;
using GARDENOR.Shared.DB;

namespace GARDENOR.Starter.UI.Dialogs
{
    public class GTComboboxUnitsViewModel : GTBindableBaseNoValidation
    {
        private readonly long _ancestorId;
        private readonly Action<int, GTTreeViewUnitItemDto> _callback;
        private readonly int _level;
        private GTTreeViewUnitItemDto _currentItem;
        /// <summary>
        /// Stays false while Fetch makes its preselection, so loading never fires the callback.
        /// </summary>
        private bool _isInit;

        public GTTreeViewUnitItemDto CurrentItem
        {
            get => _currentItem;
            set
            {
                if (SetProperty(ref _currentItem, value) && _isInit)
                    _callback(_level, value);
            }
        }

        public ObservableCollection<GTTreeViewUnitItemDto> Items { get; set; } = new ObservableCollection<GTTreeViewUnitItemDto>();

        public GTComboboxUnitsViewModel(long ancestorId, int level, Action<int, GTTreeViewUnitItemDto> callback)
        {
            _level = level;
            _callback = callback;
            _ancestorId = ancestorId;
        }

        public void Fetch()
        {
            var children = GTDataBase.GetInstance().GetChildUnits(_ancestorId).OrderBy(x => x.Unit.TxtUnitName).ToList();
            // Returning here leaves _isInit false, so later selections in this box are never
            // reported.
            if (!children.Any())
                return;

            foreach (var item in children.Where(item => item.Unit.UserIsInGroup() && item.Unit.BlnLocked != global::Shared.Enums.SUT.GTYesNo.Yes))
            {
                item.Unit.Level = _level;
                Items.Add(item);
                // The Count check guards the index: level 2 needs at least three entries. A null
                // list gives a null comparison, which counts as false.
                if (GTGlobals.CurrentUnits?.Count >= _level + 1 && item.IntId == GTGlobals.CurrentUnits[_level].IntId)
                    CurrentItem = item;
            }

            // If the filter removed every child, CurrentItem stays null.
            if (CurrentItem == null)
            {
                var first = Items.Count == 0 ? null : Items.First();
                CurrentItem = first;
            }
            _isInit = true;
        }
    }
}
