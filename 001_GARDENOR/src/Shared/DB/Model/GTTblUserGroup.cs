/*
 * Maps a TblUSERGROUP row keyed by IntUserGroupId, carrying a name, a comment, a lock flag and
 * nullable system detail and system environment ids.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblUSERGROUP")]
    public class GTTblUserGroup
    {

        public Int16? BlnLocked { get; set; }

        public Int64? IntSystemDetailId { get; set; }

        public Int64? IntSystemEnvId { get; set; }

        [Key]
        public Int64 IntUserGroupId { get; set; }

        public string TxtComment { get; set; }

        public string TxtUserGroupName { get; set; }
    }
}
