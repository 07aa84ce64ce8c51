/*
 * Entity mapping for TblAccessGroup: a named access group keyed by IntId, with an OldId column, a
 * comment and a nullable lock flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblAccessGroup")]
    public class GTTblAccessGroup
    {
        public short? BlnLocked { get; set; }

        [Key]
        public long IntId { get; set; }

        public long OldId { get; set; }

        public string TxtComment { get; set; }

        public string TxtGroupName { get; set; }
    }
}
