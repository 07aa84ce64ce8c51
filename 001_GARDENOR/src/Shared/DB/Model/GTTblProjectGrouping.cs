/*
 * Entity mapping for TblCustomProjectGroup, holding the fields GTProjectGroupingDto shows.
 * GroupType and Locked are plain ints here, where the view model uses an enum and a bool.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblCustomProjectGroup")]
    public class GTTblProjectGrouping
    {
        public string Color { get; set; }

        public string Description { get; set; }

        public int GroupType { get; set; }

        public string Image { get; set; }

        [Key]
        public long IntId { get; set; }

        public int Locked { get; set; }

        public string Name { get; set; }

        public long Pos { get; set; }
    }
}
