/*
 * Entity mapping for TblUnit, holding the fields of GTUnitDto plus IsMultiUnit and ChildTyps.
 * BlnLocked is a nullable short here, where the view model uses GTYesNo.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblUnit")]
    public class GTUnit
    {
        public short? BlnLocked { get; set; }

        [Key]
        public long IntId { get; set; }

        public long? IntSysEnvId { get; set; }

        public int? IsMultiUnit { get; set; }

        public string TxtComment { get; set; }

        public string TxtConfigPath { get; set; }

        public string TxtUnitName { get; set; }

        public string UnitTyp { get; set; }

        public string ChildTyps { get; set; }
    }
}
