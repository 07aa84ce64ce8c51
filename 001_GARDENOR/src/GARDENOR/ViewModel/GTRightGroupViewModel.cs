/*
 * An observable list of right groups. Fetch replaces its contents from the database, CreateGroup
 * adds a uniquely named new group, and the static DeleteGroup removes a group only from the
 * database, not from this list.
 */
using CommonServiceLocator;
using GARDENOR.Shared.DB.DTO;
using System.Collections.ObjectModel;
using DB = GARDENOR.Shared.DB;

namespace GARDENOR.ViewModel
{
    public class GTRightGroupViewModel : ObservableCollection<GTRightGroupsDto>
    {
        #region Public Methods

        public GTRightGroupsDto CreateGroup()
        {
            var name = "New Group";
            var idx = 0;
            // The loop runs while the name check fails. For example, if "New Group" and "New Group
            // (0)" both fail, the next candidate is "New Group (1)".
            while (!((DB.IGTDataBaseRead)DB.GTDataBase.GetInstance()).CheckRightGroupName(name, true))
            {
                name = $"{"New Group"} ({idx})";
                idx++;
            }

            var item = DB.GTDataBase.GetInstance().CreateRightGroup(name);
            Add(item);
            return item;
        }

        public static void DeleteGroup(long groupId)
        {
            DB.GTDataBase.GetInstance().DeleteRightGroup(groupId);
        }

        public void Fetch()
        {
            Clear();
            foreach (var rightGroup in DB.GTDataBase.GetInstance().GetRightGroups())
            {
                Add(rightGroup);
            }
        }
        
        #endregion
    }
}
