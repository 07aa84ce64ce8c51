/*
 * Entity mapping for TblAccessGroupUsage, linking a user id to a group id, both nullable, with an
 * integer usage type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblAccessGroupUsage")]
    public class GTTblAccessGroupUsage
    {
        public long? GroupId { get; set; }

        [Key]
        public long IntId { get; set; }

        public int UsageType { get; set; }

        public long? UserId { get; set; }
    }
}
