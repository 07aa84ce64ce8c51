/*
 * Entity mapping for TblPsfFileAggregation, linking a user id to a PsfKeyId with an integer access
 * type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblPsfFileAggregation")]
    public class GTTblPsfFileAggregation
    {
        public int AccessType { get; set; }

        [Key]
        public long IntId { get; set; }

        public long PsfKeyId { get; set; }

        public long UserId { get; set; }
    }
}
