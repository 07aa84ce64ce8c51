/*
 * Entity mapping for TblRightRightGroupAssociation, linking a right to a right group by id with a
 * text value for each link.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblRightRightGroupAssociation")]
    public class GTRightRightGroupAssociation
    {
        [Key]
        public long IntId { get; set; }

        public long IntRightGroupId { get; set; }

        public long IntRightId { get; set; }

        public string TxtValue { get; set; }
    }
}
