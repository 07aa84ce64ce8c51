/*
 * Plain record for a named project group with a comment and a GTYesNo lock flag.
 */
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblProjectGroupDto
    {
        public GTYesNo BlnLocked { get; set; }
        public long IntProjectGroupId { get; set; }
        public string TxtComment { get; set; }
        public string TxtProjectGroupName { get; set; }
    }
}
