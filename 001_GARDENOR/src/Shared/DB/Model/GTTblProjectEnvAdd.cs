/*
 * Maps a TblPROJECTENVADD row that stores one parameter name and value for the project given by
 * IntProjectId.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECTENVADD")]
    public class GTTblProjectEnvAdd
    {
        [Key]
        public Int64 IntProjectEnvAddId { get; set; }

        public Int64? IntProjectId { get; set; }

        public string TxtParam { get; set; }

        /// <summary>
        /// The value column allows up to 3072 characters, while the parameter name has no length
        /// limit here.
        /// </summary>
        [StringLength(3072)]
        public string TxtParamValue { get; set; }
    }
}
