/*
 * Maps a TblPROJECTDETAILSCOMPUTER row that joins a project id with a computer group id and a user
 * group id, each nullable and each stored as a plain id.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECTDETAILSCOMPUTER")]
    public class GTTblProjectDetailsComputer
    {
        public Int16? BlnLocked { get; set; }

        public Int64? IntComputerGroupId { get; set; }

        [Key]
        public Int64 IntProjectDetailsId { get; set; }

        public Int64? IntProjectId { get; set; }

        public Int64? IntUserGroupId { get; set; }
    }
}
