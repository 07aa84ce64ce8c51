/*
 * Maps a TblPROJECTGROUPDETAILS row that links one user id to one project group id, with both ids
 * nullable.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECTGROUPDETAILS")]
    public class GTTblProjectGroupDetails
    {
        [Key]
        public Int64 IntProjectGroupDetailsId { get; set; }

        public Int64? IntProjectGroupId { get; set; }

        public Int64? IntUserId { get; set; }
    }
}
