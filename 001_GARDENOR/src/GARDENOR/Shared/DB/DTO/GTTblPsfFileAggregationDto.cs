using Shared.DB.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GARDENOR.Shared.DB.DTO
{
    /// <summary>
    /// A plain holder of ids. Equality is by reference, not by IntId.
    /// </summary>
    public class GTTblPsfFileAggregationDto
    {
        public GTAccessGroupType AccessType { get; set; }

        public long IntId { get; set; }

        public long PsfKeyId { get; set; }

        public long UserId { get; set; }
    }
}
