/*
 * Entity mapping for TblShadowUser: a user identified by ObjectSid, with three alias texts, a
 * comment and a nullable short lock flag, keyed by IntId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblShadowUser")]
    public class GTShadowUser
    {
        public short? BlnLocked { get; set; }

        [Key]
        public long IntId { get; set; }

        public string ObjectSid { get; set; }

        public string TxtComment { get; set; }

        public string TxtSutAlias { get; set; }

        public string TxtSutAliasLong { get; set; }

        public string TxtSutAliasShort { get; set; }
    }
}
