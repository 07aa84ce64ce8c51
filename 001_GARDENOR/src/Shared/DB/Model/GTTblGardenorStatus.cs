/*
 * Entity mapping for TblGardenorStatus: a status entry of an integer type that carries both an
 * integer and a text value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblGardenorStatus")]
    public class GTTblGardenorStatus
    {
        public int GardenorStatusType { get; set; }

        [Key]
        public long IntId { get; set; }

        public int IntValue { get; set; }

        public string TxtValue { get; set; }
    }
}
