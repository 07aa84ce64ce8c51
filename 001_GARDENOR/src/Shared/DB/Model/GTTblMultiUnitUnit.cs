/*
 * Entity mapping for TblMultiUnitAggregation: links a unit by UnitId to an ancestor id with a bool
 * lock flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblMultiUnitAggregation")]
    public class GTTblMultiUnitUnit
    {
        public long UnitId { get; set; }

        [Key]
        public long IntId { get; set; }

        public bool Locked { get; set; }

        public long AncestorId { get; set; }
    }
}
