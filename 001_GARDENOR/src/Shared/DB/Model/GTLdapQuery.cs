/*
 * Entity mapping for TblLdapQuery: a stored LDAP query text with a comment, keyed by IntId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblLdapQuery")]
    public class GTLdapQuery
    {
        public string Comment { get; set; }

        [Key]
        public long IntId { get; set; }

        public string Query { get; set; }
    }
}
