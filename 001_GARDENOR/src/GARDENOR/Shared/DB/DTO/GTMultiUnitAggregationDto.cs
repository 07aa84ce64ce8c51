/*
 * Plain record linking an IntId to a UnitId and an AncestorId with a lock flag; it has no
 * behavior.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GARDENOR.Shared.DB.DTO
{
#pragma warning disable CS0659
    public class GTMultiUnitAggregationDto
#pragma warning restore CS0659
    {
        public long AncestorId { get; set; }

        public long IntId { get; set; }

        public bool Locked { get; set; }
        public long UnitId { get; set; }
    }
}
