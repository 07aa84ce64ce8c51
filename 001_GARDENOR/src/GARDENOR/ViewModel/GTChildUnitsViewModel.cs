/*
 * Observable list of the child units under one parent at one tree level, loaded from the database
 * on construction and again whenever Fetch is called. Fetch also picks CurrentUnit, preferring the
 * unit last used at this level, and records it in the shared GTAbstractGlobals.CurrentUnits set.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Shared;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.Config;
namespace GARDENOR.ViewModel
{
public class GTChildUnitsViewModel : ObservableCollection<GTTreeViewUnitItemDto>
    {
        public GTTreeViewUnitItemDto CurrentUnit { get; set; }
        
        private readonly long _parentId;
        public int Level { get; }

        public GTChildUnitsViewModel(long parentId, int level)
        {
            _parentId = parentId;
            Level = level;
            Fetch();
        }

        internal void Fetch()
        {
            Clear();
            long oldUnit;
            try
            {
                // Takes the Level-th last used unit id, e.g. ids [10, 42] at Level 1 give 42; a
                // list that is too short throws, and the id falls back to -1.
                oldUnit = GTConfigDb.Instance.LastUsedUnit().Select(x=>x.UnitId).ToList()[Level];
            }
            catch 
            {
                oldUnit = -1;
            }

            var viewDtos = GTDataBase.GetInstance().GetChildUnits(_parentId);
            // Keeps only units for which UserIsInGroup holds and that are not locked, sorted by
            // name.
            foreach (var x in viewDtos.Where(x => x.Unit.UserIsInGroup() && x.Unit.BlnLocked != GTYesNo.Yes).OrderBy(x => x.Unit.TxtUnitName))
            {
                x.Unit.Level = Level;
                Add(x);
            }
           
            // With no matching id the first unit is taken; an empty list makes First throw again,
            // leaving CurrentUnit null and nothing added to CurrentUnits.
            try
            {
                try
                {
                    CurrentUnit = this.First(x => x.IntId == oldUnit);
                }
                catch 
                {
                    CurrentUnit = this.First();
                }
                GTAbstractGlobals.CurrentUnits.AddOrReplace(CurrentUnit);
            }
            catch
            {
                CurrentUnit = null;
            }
        }
    }
} 
