/*
 * Plain record for a named user group, optionally tied to a system detail and an environment, with
 * a GTYesNo lock flag.
 */
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblUserGroupDto
    {
        public GTYesNo BlnLocked { get; set; }
        public long? IntSystemDetailId { get; set; }
        public long? IntSystemEnvId { get; set; }
        public long IntUserGroupId { get; set; }
        public string TxtComment { get; set; }
        public string TxtUserGroupName { get; set; }
    }
}
