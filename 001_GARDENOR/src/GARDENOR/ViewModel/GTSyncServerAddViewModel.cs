/*
 * Observable list of the sync servers that the database reports as not in a given access group;
 * LoadSyncServerNotInGroup clears it and refills it with that result.
 */
using System.Collections.ObjectModel;
using GARDENOR.Shared.DB;
using Shared.DB.DTO;
using Shared.DB.Enums;

namespace GARDENOR.ViewModel
{
public class GTSyncServerAddViewModel:ObservableCollection<GTSyncServerDto>
    {
        public void LoadSyncServerNotInGroup(long groupId, GTAccessGroupType groupType)
        {
            var loadSyncServerNotInGroup = GTDataBase.GetInstance().GetSyncServerNotInGroup(groupId, groupType);
            Clear();
            foreach (var dto in loadSyncServerNotInGroup)
            {
                Add(dto);
            }
        }
    }
} 
