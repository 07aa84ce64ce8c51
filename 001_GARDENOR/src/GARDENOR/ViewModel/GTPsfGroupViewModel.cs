/*
 * Loads the key usages of one access group from the database into this collection, ordered by
 * SortPos.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.DB.Enums;

namespace GARDENOR.ViewModel
{
    public class GTPsfGroupViewModel : ObservableCollection<GTPsfKeyUsageDto>
    {
        public void Fetch(long id, GTAccessGroupType type)
        {
            Clear();
            var results = GTDataBase.GetInstance().GetPsfKeyUsage(id, type).OrderBy(x => x.SortPos);
            foreach (var t in results)
                if (!this.Any(x => string.Equals(x.DisplayName, t.DisplayName))) Add(t);
        }
    }
}
