/*
 * Maps a TblPROJECTDETAILSUSER row that links a project id to a user group id, with a nullable
 * lock flag and its own key.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECTDETAILSUSER")]
    public class GTTblProjectDetailsUser
    {
        public Int16? BlnLocked { get; set; }

        [Key]
        public Int64 IntProjectDetailsId { get; set; }

        public Int64? IntProjectId { get; set; }

        public Int64? IntUserGroupId { get; set; }
    }
}
