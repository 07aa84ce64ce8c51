/*
 * Entity mapping for TblFreeStyleProject: a project entry that names an executable with command
 * arguments and working, data and project folders. It also holds a display name, a custom image
 * and SortPos. Hidden, Locked and UseProjectGroup are nullable ints.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblFreeStyleProject")]
    public class GTTblFreeStyleProject
    {
        public string CommandArgs { get; set; }

        public string Comment { get; set; }

        public string CustomImage { get; set; }

        public string DataDir { get; set; }

        public string DisplayName { get; set; }

        public string Executable { get; set; }

        public int? Hidden { get; set; }

        [Key]
        public long IntId { get; set; }

        public int? Locked { get; set; }

        public string ProjectDir { get; set; }

        public string ProjectName { get; set; }

        public int SortPos { get; set; }

        public int? UseProjectGroup { get; set; }

        public string WorkingDir { get; set; }
    }
}
