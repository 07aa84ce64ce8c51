/*
 * Plain record linking a project to a user group, with a three-state GTYesNo lock flag.
 */
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblProjectDetailsUserDto
    {
        public GTYesNo BlnLocked { get; set; }
        public long IntProjectDetailsId { get; set; }
        public long? IntProjectId { get; set; }
        public long? IntUserGroupId { get; set; }
    }
}
