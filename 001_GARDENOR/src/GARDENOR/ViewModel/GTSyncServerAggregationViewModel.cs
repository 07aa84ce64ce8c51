/*
 * Observable list of sync server aggregation entries for one access group; FetchData clears it and
 * refills it with the group's entries in ascending Position order.
 */
using System.Collections.ObjectModel;
using System.Linq;
using GARDENOR.Shared.DB;
using Shared.DB.DTO;
using Shared.DB.Enums;

namespace GARDENOR.ViewModel
{
public class GTSyncServerAggregationViewModel : ObservableCollection<GTSyncServerAggregationDto>
    {
        public void FetchData(long id, GTAccessGroupType type)
        {
            Clear();
            var syncsWithGroup = GTDataBase.GetInstance().GetSynchSerForGroup(id, type).OrderBy(x=>x.Position);
            foreach (var item in syncsWithGroup)
            {
                Add(item);
            }
        }
    }
} 
