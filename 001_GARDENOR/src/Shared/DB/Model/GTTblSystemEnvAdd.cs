/*
 * Maps a TblSYSTEMENVADD row that stores one parameter name and value for the system environment
 * given by IntSystemEnvId.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblSYSTEMENVADD")]
    public class GTTblSystemEnvAdd
    {
        [Key]
        public Int64 IntSystemEnvAddId { get; set; }

        public Int64? IntSystemEnvId { get; set; }

        public string TxtParam { get; set; }

        [StringLength(3072)]
        public string TxtParamValue { get; set; }
    }
}
