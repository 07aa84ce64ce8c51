/*
 * Entity mapping for TblUserRightGroupAssociation, linking a user id to a right group id with a
 * short lock flag and a comment.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblUserRightGroupAssociation")]
    public class GTUserRightGroupAssociation
    {
        public short BlnLocked { get; set; }

        [Key]
        public long IntId { get; set; }

        public long IntRightGroupId { get; set; }

        public long IntUserId { get; set; }

        public string TxtComment { get; set; }
    }
}
