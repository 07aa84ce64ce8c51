/*
 * Entity mapping for TblRightGroups: a named right group keyed by IntRightGroupId, with an image
 * path and a lock flag stored as a short.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblRightGroups")]
    public class GTRightGroups
    {
        public short BlnLocked { get; set; }

        [Key]
        public long IntRightGroupId { get; set; }

        public string TxtComment { get; set; }

        public string TxtPathToImg { get; set; }

        public string TxtRightGroupName { get; set; }
    }
}
