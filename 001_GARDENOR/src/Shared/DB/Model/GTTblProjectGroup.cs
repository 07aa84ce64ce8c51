/*
 * Maps a TblPROJECTGROUP row: a named group with a comment and a nullable lock flag, keyed by
 * IntProjectGroupId.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblPROJECTGROUP")]
    public class GTTblProjectGroup
    {
        public Int16? BlnLocked { get; set; }

        [Key]
        public Int64 IntProjectGroupId { get; set; }

        public string TxtComment { get; set; }

        public string TxtProjectGroupName { get; set; }
    }
}
