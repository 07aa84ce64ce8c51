/*
 * Entity mapping for TblSYNCSERVER. Active and CheckSumValidate are nullable shorts and IsMain is
 * an int, while GTSyncServerDto types the same fields as GTYesNo values and a bool.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Shared.Enums.SUT;

namespace Shared.DB.Model
{
    [Table("TblSYNCSERVER")]
    public class GTSyncServer
    {
        public short? Active { get; set; }

        public short? CheckSumValidate { get; set; }

        [Key]
        public long IntId { get; set; }

        public int IsMain { get; set; }

        public string RestBase { get; set; }

        public GTSyncType SyncType { get; set; }

        public string TxtComment { get; set; }

        public string TxtPath { get; set; }

        public string TxtServername { get; set; }
    }
}
