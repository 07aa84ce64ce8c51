/*
 * Entity mapping for TblGARDENORLicServer, keyed by Id. MainServers is limited to 4000 characters
 * and Active is stored as a short.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Shared.DB.Model
{
    [Table("TblGARDENORLicServer")]
    public class GARDENORLicServer
    {
        public short Active { get; set; }

        public string Comment { get; set; }

        [Key]
        public long Id { get; set; }

        [StringLength(4000)]
        public string MainServers { get; set; }

        public long SystemEnvId { get; set; }
    }
}
