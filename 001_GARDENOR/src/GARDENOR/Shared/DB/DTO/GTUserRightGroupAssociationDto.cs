/*
 * Plain record assigning a user to a right group, with a plain bool lock flag and a comment.
 */
namespace GARDENOR.Shared.DB.DTO
{
    public class GTUserRightGroupAssociationDto
    {
        public bool BlnLocked { get; set; }
        public long IntId { get; set; }
        public long IntRightGroupId { get; set; }
        public long IntUserId { get; set; }
        public string TxtComment { get; set; }
    }
}
