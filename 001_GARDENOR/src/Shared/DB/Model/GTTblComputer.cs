/*
 * Entity mapping for TblCOMPUTER: a computer name keyed by IntComputerId and optionally placed in
 * a computer group, with a comment and a nullable lock flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblCOMPUTER")]
    public class GTTblComputer
    {
        public short? BlnLocked { get; set; }

        public long? IntComputerGroupId { get; set; }

        [Key]
        public long IntComputerId { get; set; }

        public string TxtComment { get; set; }

        public string TxtComputerName { get; set; }
    }
}
