/*
 * Entity mapping for TblSYNCSERVERENVRELATION, linking a sync server to a system environment
 * through navigation properties, with a nullable active flag and position.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Shared.Enums.SUT;

namespace Shared.DB.Model
{
    [Table("TblSYNCSERVERENVRELATION")]
    public class GTSyncServerEnvRelation
    {
        public short? Active { get; set; }

        public GTTblSystemEnv Env { get; set; }

        [Key]
        public long IntId { get; set; }

        public int? Position { get; set; }

        public GTSyncServer SyncServer { get; set; }
    }
}
