/*
 * Plain data holder for a stored LDAP query with its id and comment.
 */
namespace GARDENOR.Shared.DB.DTO
{
    public class GTLdapQueryDto
    {
        public string Comment { get; set; }
        public long IntId { get; set; }
        public string Query { get; set; }
    }
}
