/*
 * Maps a TblUSER row keyed by IntUserId. It holds nullable admin and lock flags, an optional user
 * group id, the user name, an email address, a comment and three alias strings.
 */
namespace Shared.DB.Model
{

    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    [Table("TblUSER")]
    public class GTTblUser
    {
        public Int16? BlnAdmin { get; set; }

        public Int16? BlnLocked { get; set; }

        public Int16? GardenorAdmin { get; set; }

        /// <summary>
        /// The group is held as a nullable id with no navigation property, so a user may have no
        /// group.
        /// </summary>
        public Int64? IntUserGroupId { get; set; }

        [Key]
        public Int64 IntUserId { get; set; }

        public string TxtComment { get; set; }

        public string TxtEmail { get; set; }

        public string TxtSutAlias { get; set; }

        public string TxtSutAliasLong { get; set; }

        public string TxtSutAliasShort { get; set; }

        public string TxtUserName { get; set; }
    }
}
