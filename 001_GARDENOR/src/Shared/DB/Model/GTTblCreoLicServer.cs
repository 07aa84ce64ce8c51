/*
 * Entity mapping for the table in its Table attribute: a server entry with a display name, a
 * comment, int lock and backup flags, integer behavior and backup behavior codes, and SortPos for
 * ordering.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblCreoLicServer")]
    public class GTTblCreoLicServer
    {
        public int BackupBehavior { get; set; }

        public int Behavior { get; set; }

        public string Comment { get; set; }

        public string CreoLicServer { get; set; }

        public string DisplayName { get; set; }

        [Key]
        public long IntId { get; set; }

        public int IsBackup { get; set; }

        public int Locked { get; set; }

        public int SortPos { get; set; }
    }
}
