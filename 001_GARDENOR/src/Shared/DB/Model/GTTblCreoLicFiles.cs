/*
 * Entity mapping for the table in its Table attribute: entries identified by PsfKeyName, with a
 * display name, a comment, an int lock flag and SortPos for ordering.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblCreoLicFiles")]
    public class GTTblCreoLicFiles
    {
        public string Comment { get; set; }

        public string DisplayName { get; set; }

        [Key]
        public long IntId { get; set; }

        public int Locked { get; set; }

        public string PsfKeyName { get; set; }

        public int SortPos { get; set; }
    }
}
