/*
 * Entity mapping for TblAccessGroupMember, linking a member id to a group id, both nullable, with
 * an integer access type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblAccessGroupMember")]
    public class GTTblAccessGroupMember
    {
        public int AccessType { get; set; }

        public long? IntGroupId { get; set; }

        [Key]
        public long IntId { get; set; }

        public long? IntMemberId { get; set; }
    }
}
