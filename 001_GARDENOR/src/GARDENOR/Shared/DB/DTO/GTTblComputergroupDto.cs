/*
 * Plain record for a computer group. The lock flag is a GTYesNo, so it can also be Inherit, and
 * both linked ids are optional.
 */
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblComputergroupDto
    {
        public GTYesNo BlnLocked { get; set; }
        public long IntComputerGroupId { get; set; }
        public long? IntSystemDetailId { get; set; }
        public long? IntSystemEnvId { get; set; }
        public string TxtComment { get; set; }
        public string TxtComputerGroupName { get; set; }
    }
}
