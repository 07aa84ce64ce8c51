/*
 * Plain record linking a project to computer and user groups; every link id except the record's
 * own may be null.
 */
using Shared.Enums.SUT;

namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblProjectDetailsComputerDto
    {
        public GTYesNo BlnLocked { get; set; }
        public long? IntComputerGroupId { get; set; }
        public long IntProjectDetailsId { get; set; }
        public long? IntProjectId { get; set; }
        public long? IntUserGroupId { get; set; }
    }
}
