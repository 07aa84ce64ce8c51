/*
 * Entity mapping for TblCOMPUTERGROUP: a named computer group keyed by IntComputerGroupId,
 * optionally tied to a system environment and a system detail, with a comment and a nullable lock
 * flag.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblCOMPUTERGROUP")]
    public class GTTblComputerGroup
    {
        public short? BlnLocked { get; set; }

        [Key]
        public long IntComputerGroupId { get; set; }

        public long? IntSystemDetailId { get; set; }

        public long? IntSystemEnvId { get; set; }

        public string TxtComment { get; set; }

        public string TxtComputerGroupName { get; set; }
    }
}
