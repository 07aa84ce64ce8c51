/*
 * Plain record for a user account with contact, alias and group data. Unlike the group records,
 * its flags are plain bools, so they have no inherit state.
 */
namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblUserDto
    {
        public bool BlnAdmin { get; set; }
        public bool BlnLocked { get; set; }
        public bool GardenorAdmin { get; set; }
        public long? IntUserGroupId { get; set; }
        public long IntUserId { get; set; }
        public string TxtComment { get; set; }
        public string TxtEmail { get; set; }
        public string TxtSutAlias { get; set; }
        public string TxtSutAliasLong { get; set; }
        public string TxtSutAliasShort { get; set; }
        public string TxtUserName { get; set; }
    }
}
