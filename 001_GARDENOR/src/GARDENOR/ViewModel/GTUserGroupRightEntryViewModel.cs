/*
 * Extends GTUserGroupEntryViewModel with removing a user from a right group. This only deletes the
 * membership in the database; the inherited collection is left unchanged.
 */
using DB = GARDENOR.Shared.DB;

namespace GARDENOR.ViewModel
{
    public class GTUserGroupRightEntryViewModel : GTUserGroupEntryViewModel
    {
        #region Public Methods

        public void DeleteUserFomGroup(long userId, long groupId)
        {
            DB.GTDataBase.GetInstance().RemoveUserFromRightGroup(userId, groupId);
        }
        
        #endregion
    }
}
