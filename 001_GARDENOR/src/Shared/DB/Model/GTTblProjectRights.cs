/*
 * Maps a TblPROJECTRIGHTS row that pairs a project group id with a project id, a nullable status
 * value and a ProjectType.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECTRIGHTS")]
    public class GTTblProjectRights
    {
        public Int64? IntProjectGroupId { get; set; }

        public Int64? IntProjectId { get; set; }

        [Key]
        public Int64 IntProjectRightsId { get; set; }

        public Int16? IntStatus { get; set; }

        /// <summary>
        /// ProjectType is non-nullable, so every row holds a value, 0 when none is set.
        /// </summary>
        public int ProjectType { get; set; }
    }
}
