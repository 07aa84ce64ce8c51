/*
 * Entity mapping for TblCustomProjectGroupAggregation, whose table name differs from the class
 * name. It places a project, given by id and integer type, in a custom project group at a
 * position.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblCustomProjectGroupAggregation")]
    public class GTTblCustomProjectGroupAssociation
    {
        public long CpgId { get; set; }

        [Key]
        public long IntId { get; set; }

        public int Pos { get; set; }

        public long PrjId { get; set; }

        public int PrjType { get; set; }
    }
}
