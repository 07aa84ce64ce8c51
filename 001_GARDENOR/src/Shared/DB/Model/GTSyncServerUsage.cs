/*
 * Entity mapping for table SyncServerUsage with the same fields as GTSyncServerUsageDto: a sync
 * server placed at a position for a group of a given access group type.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Shared.DB.Enums;

namespace Shared.DB.Model
{
    [Table("SyncServerUsage")]
    public class GTSyncServerUsage
    {
        public long GroupId { get; set; }

        public GTAccessGroupType GroupType { get; set; }

        [Key]
        public long IntId { get; set; }

        public int Position { get; set; }

        public long SyncServerId { get; set; }
    }
}
