/*
 * This collection is itself the list of root units the current user may work with. It is loaded on
 * construction and again after each Apply, and CurrentUnit marks the unit in use. Units come from
 * the database, minus locked ones and those whose group check fails, sorted by name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.Config;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.DTO;

namespace GARDENOR.ViewModel
{
    public class GTUnitsViewModel : ObservableCollection<GTTreeViewUnitItemDto>
    {
        public GTTreeViewUnitItemDto CurrentUnit { get; set; }

        public GTUnitsViewModel()
        {
            Fetch();
        }

        /// <summary>
        /// The unit dialog's choice, root first, becomes the current units and is saved; the list
        /// and the merged settings are then read again.
        /// </summary>
        public void Apply(IEnumerable<GTTreeViewUnitItemDto> choices)
        {
            GTGlobals.CurrentUnits.AddOrReplace(choices);
            // Saving happens before Fetch, so that Fetch reads the newly saved unit id as the one
            // to select.
            GTConfigDb.Instance.SaveLastUsedUnit(GTGlobals.CurrentUnits);
            Fetch(); // refresh current unit structure
            GTGlobals.ResetSystemEnvs();
        }

        internal void Fetch()
        {
            Clear();

            // This is the id of the first saved unit, or 0 when nothing has been saved.
            var oldUnit = GTConfigDb.Instance.LastUsedUnit().Select(x => x.UnitId).FirstOrDefault();

            var units = GTDataBase.GetInstance().GetAllRootUnits().Where(u => u.Unit.BlnLocked != global::Shared.Enums.SUT.GTYesNo.Yes)
                .Where(x => x.Unit.UserIsInGroup()).OrderBy(x => x.Unit.TxtUnitName).ToList();

            foreach (var unit in units)
            {
                unit.Unit.Level = 0;
                Add(unit);
            }

            // The saved unit is reselected if it is still listed, otherwise the first unit. With
            // no units, an existing CurrentUnit is kept and only a null one becomes an empty DTO.
            if (units.Count > 0)
                CurrentUnit = units.FirstOrDefault(x => x.IntId == oldUnit) ?? units.First();
            else if (CurrentUnit == null) CurrentUnit = new GTTreeViewUnitItemDto();
        }
    }
}
