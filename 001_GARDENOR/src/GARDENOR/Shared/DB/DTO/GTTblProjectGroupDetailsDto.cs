/*
 * Plain record linking a user to a project group; both links are optional.
 */
namespace GARDENOR.Shared.DB.DTO
{
    public class GTTblProjectGroupDetailsDto
    {
        public long IntProjectGroupDetailsId { get; set; }
        public long? IntProjectGroupId { get; set; }
        public long? IntUserId { get; set; }
    }
}
